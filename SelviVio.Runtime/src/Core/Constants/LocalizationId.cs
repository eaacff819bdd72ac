/*
 * Lookup keys for localized text. Most are compile-time string constants whose dotted prefix, such
 * as act, cht, cmn, lnch, prm, slf, stng or ttrl, groups related keys. A few keys have no prefix
 * or contain spaces or trailing dots, and each must stay exactly as written. Four properties
 * choose a key by platform each time they are read: IsMobile is checked first, then IsOSX, then
 * IsWin, and string.Empty is returned otherwise. The platform-specific constants behind those
 * properties are private, so callers only see the chosen key.
 */
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;

namespace SelviVio.Runtime.Core.Constants
{
    public static class LocalizationId
    {
        /// <summary>
        /// The act.cmu keys come in Video and Voice pairs for the same action, plus UsersLimit.
        /// </summary>
        public const string ActCmuAllVideoJoin = "act.cmu.AllVideoJoin";
        public const string ActCmuAllVideoLeave = "act.cmu.AllVideoLeave";
        public const string ActCmuAllVoiceJoin = "act.cmu.AllVoiceJoin";
        public const string ActCmuAllVoiceLeave = "act.cmu.AllVoiceLeave";
        public const string ActCmuExitVideoConfirm = "act.cmu.ExitVideoConfirm";
        public const string ActCmuExitVoiceConfirm = "act.cmu.ExitVoiceConfirm";
        public const string ActCmuInviteVideoCall = "act.cmu.InviteVideoCall";
        public const string ActCmuInviteVoiceCall = "act.cmu.InviteVoiceCall";
        public const string ActCmuJoinVideoCall = "act.cmu.JoinVideoCall";
        public const string ActCmuJoinVoiceCall = "act.cmu.JoinVoiceCall";
        public const string ActCmuUsersLimit = "act.cmu.UsersLimit";
        public const string ActCmuWantsVideoCall = "act.cmu.WantsVideoCall";
        public const string ActCmuWantsVoiceCall = "act.cmu.WantsVoiceCall";

        /// <summary>
        /// Private, because callers read ActContBusinessSaved, which returns one of these three.
        /// </summary>
        private const string ActContBusinessDesktop = "act.cont.BusinessDesktop";
        private const string ActContBusinessDownloads = "act.cont.BusinessDownloads";
        private const string ActContBusinessGallery = "act.cont.BusinessGallery";

        /// <summary>
        /// Re-evaluated on every read, because it is a property and not a stored field. The checks
        /// run in order, so a platform flagged as mobile gets the Gallery key whatever the other
        /// flags say. For example, with IsMobile false and IsOSX true, the result is
        /// "act.cont.BusinessDownloads". With none of the three flags set, it is string.Empty.
        /// </summary>
        public static string ActContBusinessSaved => ApplicationUtil.IsMobile
            ? ActContBusinessGallery
            : ApplicationUtil.IsOSX
                ? ActContBusinessDownloads
                : ApplicationUtil.IsWin
                    ? ActContBusinessDesktop
                    : string.Empty;

        public const string ActContBusinessReceived = "act.cont.BusinessReceived";
        public const string ActContBusinessSent = "act.cont.BusinessSent";

        private const string ActContGreetingDesktop = "act.cont.GreetingDesktop";
        private const string ActContGreetingDownloads = "act.cont.GreetingDownloads";
        private const string ActContGreetingGallery = "act.cont.GreetingGallery";

        /// <summary>
        /// Same platform order as ActContBusinessSaved, applied to the greeting keys.
        /// </summary>
        public static string ActContGreetingSaved => ApplicationUtil.IsMobile
            ? ActContGreetingGallery
            : ApplicationUtil.IsOSX
                ? ActContGreetingDownloads
                : ApplicationUtil.IsWin
                    ? ActContGreetingDesktop
                    : string.Empty;

        public const string ActContGreetingReceived = "act.cont.GreetingReceived";
        public const string ActContGreetingSent = "act.cont.GreetingSent";

        public const string ActComplaintSent = "act.ComplaintSent";

        public const string ActInExternalBrowser = "act.InExternalBrowser";
        public const string ActInInternalBrowser = "act.InInternalBrowser";

        /// <summary>
        /// Indexed from 0 to 6 with seven entries, so an index of 7 or more throws
        /// IndexOutOfRangeException. The reference is readonly, but the elements can be written.
        /// </summary>
        public static readonly string[] ActVisibleSanctionKinds =
        {
            "act.SanctionKind0",
            "act.SanctionKind1",
            "act.SanctionKind2",
            "act.SanctionKind3",
            "act.SanctionKind4",
            "act.SanctionKind5",
            "act.SanctionKind6",
        };

        public const string ActNumComplaints = "act.NumComplaints";
        public const string ActOpenSite = "act.OpenSite";
        public const string ActSanctionKinds = "act.SanctionKinds";
        public const string ActSanctionsOff = "act.SanctionsOff";
        public const string ActSanctionsOn = "act.SanctionsOn";
        public const string ActSanctionsPrevention = "act.SanctionsPrevention";
        /// <summary>
        /// The four reasons are separate constants, while the sanction kinds above are gathered
        /// into an array.
        /// </summary>
        public const string ActSanctionsReason0 = "act.SanctionsReason0";
        public const string ActSanctionsReason1 = "act.SanctionsReason1";
        public const string ActSanctionsReason2 = "act.SanctionsReason2";
        public const string ActSanctionsReason3 = "act.SanctionsReason3";

        public const string ActSanctionsReasons = "act.SanctionsReasons";

        public const string ChtCreateChat = "cht.CreateChat";
        public const string ChtFindPlayer = "cht.FindPlayer";
        public const string ChtSelectChat = "cht.SelectChat";

        public const string CmnCompany = "cmn.Company";
        /// <summary>
        /// The trailing dots are part of these keys.
        /// </summary>
        public const string CmnConnecting = "cmn.Connecting...";
        public const string CmnCool = "cmn.Cool";
        public const string CmnDuplicateUsers = "cmn.DuplicateUsers";
        public const string CmnExit = "cmn.Exit";
        public const string CmnLoading = "cmn.Loading...";
        public const string CmnName = "cmn.Name";
        public const string CmnNetworkError = "cmn.NetworkError";
        public const string CmnOk = "cmn.Ok";
        public const string CmnPosition = "cmn.Position";
        public const string CmnQuiting = "cmn.Quiting...";
        public const string CmnRequiredName = "cmn.RequiredName";
        public const string CmnSearching = "cmn.Searching...";
        public const string CmnSureExit = "cmn.SureExit";
        public const string CmnToFullscreen = "cmn.ToFullscreen";
        public const string CmnToWindowed = "cmn.ToWindowed";
        public const string CmnUsersLimit = "cmn.UsersLimit";

        /// <summary>
        /// Not in the dotted form: a plain phrase with spaces is the whole key.
        /// </summary>
        public const string NeedUpdateApp = "Need Update Application";

        public const string PrmCamera = "prm.Camera";
        public const string PrmMicrophone = "prm.Microphone";

        /// <summary>
        /// Keys without a prefix. EmptyChatName in this group does carry the cht prefix.
        /// </summary>
        public const string Back = "Back";
        public const string Cancel = "Cancel";
        public const string EmptyEmail = "EmptyEmail";
        public const string EmptyPass = "EmptyPass";
        public const string EmptyChatName = "cht.EmptyChatName";
        public const string EmptyPrivacyPolicy = "EmptyPrivacyPolicy";
        public const string GoDownload = "Go download";
        public const string LowInternet = "LowInternet";
        public const string TryAgain = "TryAgain";

        public const string EventVersionUpdated = "EventVersionUpdated";

        /// <summary>
        /// lnch-prefixed keys, interleaved with the private photo and video keys that the two slf
        /// properties choose between.
        /// </summary>
        public const string AccountAlreadyRegistered = "lnch.AccountAlreadyRegistered";
        public const string AccountDeleted = "lnch.AccountDeleted";
        public const string AccountNotRegistered = "lnch.AccountNotRegistered";
        private const string SlfPhotoDesktop = "slf.PhotoDesktop";
        private const string SlfPhotoDownloads = "slf.PhotoDownloads";
        private const string SlfPhotoGallery = "slf.PhotoGallery";

        /// <summary>
        /// Same selection order as ActContBusinessSaved: Gallery when IsMobile, Downloads when
        /// IsOSX, Desktop when IsWin, and string.Empty otherwise.
        /// </summary>
        public static string SlfPhotoSaved => ApplicationUtil.IsMobile
            ? SlfPhotoGallery
            : ApplicationUtil.IsOSX
                ? SlfPhotoDownloads
                : ApplicationUtil.IsWin
                    ? SlfPhotoDesktop
                    : string.Empty;
        private const string SlfVideoDesktop = "slf.VideoDesktop";
        private const string SlfVideoDownloads = "slf.VideoDownloads";
        private const string SlfVideoGallery = "slf.VideoGallery";
        /// <summary>
        /// The same selection again, applied to the video keys.
        /// </summary>
        public static string SlfVideoSaved => ApplicationUtil.IsMobile
            ? SlfVideoGallery
            : ApplicationUtil.IsOSX
                ? SlfVideoDownloads
                : ApplicationUtil.IsWin
                    ? SlfVideoDesktop
                    : string.Empty;
        public const string BetterImageFile = "lnch.BetterImageFile";
        public const string ChoosePhoto = "lnch.ChoosePhoto";
        public const string LinkSentEmail = "lnch.LinkSentEmail";
        public const string Profile = "lnch.Profile";
        public const string ReLoginRequired = "lnch.ReloginRequired";
        public const string SureDeleteAccount = "lnch.SureDeleteAccount";
        public const string SureDeletePhoto = "lnch.SureDeletePhoto";
        public const string TryAnotherPassword = "lnch.TryAnotherPassword";
        public const string UseValidEmail = "lnch.UseValidEmail";

        /// <summary>
        /// A composite format for string.Format. For example, string.Format(QualityLevelFormat, 2)
        /// gives "stng.Quality2".
        /// </summary>
        public const string QualityLevelFormat = "stng.Quality{0}";
        public const string VegetationLevel = "stng.VegetationLevel#";

        public const string Step = "ttrl.Step0of1";
    }
}
