// Stand-in for Syncfusion.Licensing, which no package registry here serves. Written from its one caller
// (src/App.xaml.cs): the PDF stand-in beside it hands on to PDFsharp and needs no licence.

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>Keeps nothing and checks nothing.</summary>
        public static void RegisterLicense(string licenseKey) { }
    }
}
