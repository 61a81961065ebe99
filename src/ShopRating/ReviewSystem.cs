using UnityEngine;

namespace Zaltanix.IdleMarket.ShopRating
{
    /// <summary>
    /// Asks the player once per install to rate the game in the store.
    /// </summary>
    public class ReviewSystem
    {
        private const string ASKED_KEY = "REVIEW/ASKED";

        public void AskForReview()
        {
            if (PlayerPrefs.GetInt(ASKED_KEY) == 1)
            {
                return;
            }

            PlayerPrefs.SetInt(ASKED_KEY, 1);
            PlayerPrefs.Save();
            // The store's native review dialog has no stand-in on this host.
            Debug.Log("#Review# Asking the player for a store review");
        }
    }
}
