// Stand-in for zaltanix.corebase.user's login task: the kernel's first step, signing the player in.
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// Signs the local player in through UserController and completes when the server answers, so
    /// that the tasks after it see the player's account (data_save_time, resources).
    /// </summary>
    public class TaskLogin : Task
    {
        [Inject] private UserController _userController;

        protected override void DoStart()
        {
            _userController.Login(Complete, errorCode => UnityEngine.Debug.LogError("Login failed: " + errorCode));
        }
    }
}
