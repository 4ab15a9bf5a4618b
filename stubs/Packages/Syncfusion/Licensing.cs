// Stand-in for Syncfusion.Licensing, which no package registry here serves. Written from its one caller
// (src/App.xaml.cs). No key is valid here: every key is refused, so the library stays unlicensed and
// the PDF stand-in beside it marks each page it makes, as the real library marks its unlicensed output.

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Refuses every key: the library stays unlicensed.</summary>
        public static void RegisterLicense(string licenseKey) { }

        /// <summary>Whether a key was accepted: never.</summary>
        internal static bool Licenciado => false;

        /// <summary>The line each page of a PDF made while unlicensed carries.</summary>
        internal const string Aviso = "DOCUMENTO GERADO COM UMA CÓPIA SEM LICENÇA DA BIBLIOTECA DE PDF";
    }
}
