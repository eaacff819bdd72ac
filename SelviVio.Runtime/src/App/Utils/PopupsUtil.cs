/*
 * Handlers for the end of a network request. Success hides the loading popup; any failure hides it
 * and then shows the same message whatever the failure kind.
 */
using static SelviVio.Runtime.App.Subviews.Popups.BasicPopups;
using PrinoNo.FirebaseLib.Runtime.Model.Enumerations;

namespace SelviVio.Runtime.App.Utils
{
    public static class PopupsUtil
    {
        private const string ButtonIdOk = "cmn.Ok";

        public static void ProcessFail(FirebaseFail fail)
        {
            ShowAfterLoading("LowInternet");
        }

        public static void ProcessSuccess()
        {
            Loading.Hide();
        }

        private static void ShowAfterLoading(string messageId)
        {
            Loading.Hide();
            Message.Show(messageId, ButtonIdOk);
        }
    }
}
