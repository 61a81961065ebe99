// Stand-in for zaltanix.kernel (the maker's boot kernel): runs the start-up tasks one after another.
using System.Collections.Generic;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    /// <summary>
    /// The tasks the kernel runs, in order.
    /// </summary>
    public class KernelSettings
    {
        public List<Task> tasks = new List<Task>();
    }

    /// <summary>
    /// Runs the settings' tasks one after another: each is injected by the container just before it
    /// starts, and the next starts when it completes. A task that never completes stops the chain there.
    /// </summary>
    public class Kernel
    {
        private readonly DiContainer _container;
        private readonly KernelSettings _settings;
        private int _index = -1;

        public Kernel(DiContainer container, KernelSettings settings)
        {
            _container = container;
            _settings = settings;
        }

        public bool IsFinished { get; private set; }

        public void Run()
        {
            StartNext();
        }

        private void StartNext()
        {
            _index++;
            if (_index >= _settings.tasks.Count)
            {
                IsFinished = true;
                return;
            }
            var task = _settings.tasks[_index];
            _container.Inject(task);
            task.Start(done => StartNext());
        }
    }
}
