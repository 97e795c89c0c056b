using System;
using System.Windows;
using YLLibs;

namespace DrFolder
{
    public partial class App : Application
    {
        public const int MAX_TRIAL_DAYS = 30;

        // The product's site. A placeholder in the reserved .example domain: set the real address here.
        private const string urlSite = "https://www.drfolder.example/";

        public static readonly string urlonlinefoldericons = urlSite + "folder-icons/";
        public static readonly string urlHelpTranslate = urlSite + "translate/";
        public static readonly string urlSupport = urlSite + "support/";
        public static readonly string urlOrderNow = urlSite + "order/";
        public static readonly string urlDownload = urlSite + "download/";
        // Plain text: the newest version, compared with the assembly version.
        public static readonly string urlVersionCheck = urlSite + "version.txt";
        // An RSS 2.0 feed of the newest folder icon posts.
        public static readonly string url_folericons_lastposts = urlSite + "folder-icons/feed/";

        public static readonly string drFolderCmdFile = Global.ModulePath + "\\DrFolderCmd.exe";
        public static readonly string pdfFileManual = Global.ModulePath + "\\Manual.pdf";

        public static readonly RegSettings RegSettings = new RegSettings("DrFolder");
        public static readonly Lang Lang = new Lang(Global.ModulePath + "\\lang\\" + RegSettings["langFile", "English.xml"]);
        public static readonly Registration Registration = new Registration(RegSettings);
    }
}
