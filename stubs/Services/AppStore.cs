// Stand-in for the outside app store (rating page, the developer's other games); opens the store address with Application.OpenURL.
using UnityEngine;

namespace Plugins
{
    /// <summary>
    /// Opens store pages; Application.OpenedUrls records the address.
    /// </summary>
    public class AppStore
    {
        private const string STORE_URL = "https://store.example.com/";

        public void OpenRatePage(string appId)
        {
            Application.OpenURL(STORE_URL + "app/" + appId + "?action=write-review");
        }

        public void OpenDeveloperPage(string developerId)
        {
            Application.OpenURL(STORE_URL + "developer/" + developerId);
        }
    }
}
