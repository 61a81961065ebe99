/*
 * Makes the "Market - Game" scene active, initialises GameplaySystem, locks tutorial input with a
 * fixed key and then completes the task at once.
 */
using Zaltanix.IdleMarket.Tutorial;
using UnityEngine.SceneManagement;

using Zenject;
using zaltanix.kernel;
using zaltanix.taskmanager;

namespace Zaltanix.IdleMarket
{
    public class TaskStartGame : Task
    {
        [Inject] private GameplaySystem _gameplaySystem;
        [Inject] TutorialSystem _tutorialSystem;
        [Inject] Kernel _kernel;

        protected override void DoStart()
        {
            SceneManager.SetActiveScene(SceneManager.GetSceneByName("Market - Game"));

            _gameplaySystem.Init();
            _tutorialSystem.LockInput("perrito_bonito_123");

            Complete();
        }
    }
}
