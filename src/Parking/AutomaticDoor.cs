/*
 * Opens an animated door when any collider enters its trigger and closes it again after a fixed
 * time. Open stamps the time, Update closes once the duration has passed, and IsOpen is mirrored
 * into the animator's "IsOpen" bool.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking
{
    public class AutomaticDoor : MonoBehaviour
    {
        [SerializeField] private Animator _animator;
        [SerializeField] private float _openDuration = 2f;  
    
        private float _lastOpenTime;
        
        public bool IsOpen { get; private set; }
        
        public void Open()
        {
            IsOpen = true;
            _lastOpenTime = Time.time;
            _animator.SetBool("IsOpen", true);
        }
        
        public void Close()
        {
            IsOpen = false;
            _animator.SetBool("IsOpen", false);
        }
    
        private void Update()
        {
            if (IsOpen == false)
                return;

            // Each new entry restamps the time, so the timer restarts. With a 2 s duration,
            // entries at 5 s and 6 s keep the door open until 8 s.
            if (Time.time >= _lastOpenTime + _openDuration)
            {
                Close();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            Open();
        }
    }
}
