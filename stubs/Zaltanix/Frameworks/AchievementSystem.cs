// Stand-in for Zaltanix.Frameworks.Achievements.Systems (the maker's achievements): remembers unlocked ids.
using System.Collections.Generic;

namespace Zaltanix.Frameworks.Achievements.Systems
{
    public interface IAchievementSystem
    {
        bool IsUnlocked(string id);
        void Unlock(string id);
    }

    /// <summary>
    /// Keeps the unlocked achievement ids for the session (no store platform behind it).
    /// </summary>
    public class AchievementSystem : IAchievementSystem
    {
        private readonly HashSet<string> _unlocked = new HashSet<string>();

        public bool IsUnlocked(string id)
        {
            return _unlocked.Contains(id);
        }

        public void Unlock(string id)
        {
            _unlocked.Add(id);
        }
    }
}
