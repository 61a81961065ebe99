// Stand-in for zaltanix.taskmanager (the maker's task manager): a step of work that reports when it is done.
using System;

namespace zaltanix.taskmanager
{
    /// <summary>
    /// A start-up step. Start runs DoStart; the task is done when it calls Complete, at once or later.
    /// </summary>
    public abstract class Task
    {
        private Action<Task> _onCompleted;

        public bool IsCompleted { get; private set; }

        public void Start(Action<Task> onCompleted)
        {
            _onCompleted = onCompleted;
            DoStart();
        }

        protected abstract void DoStart();

        /// <summary>
        /// Marks the task done and reports it; later calls do nothing.
        /// </summary>
        protected void Complete()
        {
            if (IsCompleted)
            {
                return;
            }
            IsCompleted = true;
            var onCompleted = _onCompleted;
            _onCompleted = null;
            onCompleted?.Invoke(this);
        }
    }
}
