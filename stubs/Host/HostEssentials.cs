// The host stand-in that does the phone's part for ZenroRix on this machine: the device.
// Essentials get their implementations here (through MAUI's internal static setters):
// Preferences and SecureStorage as JSON files in the data folder, the file system on the data
// folder, network, device, app info, a fixed GPS position (data/gps.txt "lat;lng"), a display, and
// the launcher, browser, share, camera and file pickers, which print what they do or answer from
// the data folder (data/pick/, first file by name).
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;

namespace ZenroRixHost
{
    public static class HostEssentials
    {
        public static string DataDir;

        public static void Install(string dataDir, HostLoop loop)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(Path.Combine(DataDir, "cache"));
            Set(typeof(Microsoft.Maui.Storage.Preferences), "SetDefault", new JsonPreferences(Path.Combine(DataDir, "preferences.json")));
            Set(typeof(Microsoft.Maui.Storage.SecureStorage), "SetDefault", new JsonSecureStorage(Path.Combine(DataDir, "securestorage.json")));
            Set(typeof(Microsoft.Maui.Storage.FileSystem), "SetCurrent", new HostFileSystem());
            Set(typeof(Microsoft.Maui.Networking.Connectivity), "SetCurrent", new HostConnectivity());
            Set(typeof(Microsoft.Maui.Devices.DeviceInfo), "SetCurrent", new HostDeviceInfo());
            Set(typeof(Microsoft.Maui.ApplicationModel.AppInfo), "SetCurrent", new HostAppInfo());
            Set(typeof(Microsoft.Maui.Devices.DeviceDisplay), "SetCurrent", new HostDeviceDisplay());
            Set(typeof(Microsoft.Maui.Devices.Sensors.Geolocation), "SetDefault", new HostGeolocation());
            Set(typeof(Microsoft.Maui.ApplicationModel.Launcher), "SetDefault", new HostLauncher());
            Set(typeof(Microsoft.Maui.ApplicationModel.Browser), "SetDefault", new HostBrowser());
            Set(typeof(Microsoft.Maui.ApplicationModel.DataTransfer.Share), "SetDefault", new HostShare());
            Set(typeof(Microsoft.Maui.Media.MediaPicker), "SetDefault", new HostPicker());
            Set(typeof(Microsoft.Maui.Storage.FilePicker), "SetDefault", new HostPicker());
            typeof(Microsoft.Maui.ApplicationModel.MainThread).GetMethod("SetCustomImplementation", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { (Func<bool>)(() => loop.OnUiThread), (Action<Action>)loop.Post });
        }

        static void Set(Type facade, string method, object impl) =>
            facade.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { impl });

        public static void Say(string what) => Console.WriteLine("[device] " + what);
    }

    /// <summary>A flat JSON object of strings; other sharedNames are kept as "sharedName/key".</summary>
    public sealed class JsonPreferences : IPreferences
    {
        readonly string _file;
        readonly Dictionary<string, string> _values;
        readonly object _lock = new();

        public JsonPreferences(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }

        static string K(string key, string shared) => string.IsNullOrEmpty(shared) ? key : shared + "/" + key;
        void Save() => File.WriteAllText(_file, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));

        public bool ContainsKey(string key, string sharedName = null) { lock (_lock) return _values.ContainsKey(K(key, sharedName)); }
        public void Remove(string key, string sharedName = null) { lock (_lock) { _values.Remove(K(key, sharedName)); Save(); } }

        public void Clear(string sharedName = null)
        {
            lock (_lock)
            {
                foreach (var k in _values.Keys.Where(k => string.IsNullOrEmpty(sharedName) ? !k.Contains('/') : k.StartsWith(sharedName + "/")).ToList())
                    _values.Remove(k);
                Save();
            }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_lock)
            {
                if (value == null) _values.Remove(K(key, sharedName));
                else _values[K(key, sharedName)] = value switch
                {
                    DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                    DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                    IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                    _ => value.ToString(),
                };
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string s;
            lock (_lock) if (!_values.TryGetValue(K(key, sharedName), out s)) return defaultValue;
            try
            {
                object v = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture))
                    : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(s, CultureInfo.InvariantCulture)
                    : Convert.ChangeType(s, typeof(T), CultureInfo.InvariantCulture);
                return (T)v;
            }
            catch (FormatException) { return defaultValue; }
        }
    }

    /// <summary>Plain JSON, not encrypted.</summary>
    public sealed class JsonSecureStorage : ISecureStorage
    {
        readonly string _file;
        readonly Dictionary<string, string> _values;

        public JsonSecureStorage(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }

        void Save() { lock (_values) File.WriteAllText(_file, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true })); }
        public Task<string> GetAsync(string key) { lock (_values) return Task.FromResult(_values.TryGetValue(key, out var v) ? v : null); }
        public Task SetAsync(string key, string value) { lock (_values) _values[key] = value; Save(); return Task.CompletedTask; }
        public bool Remove(string key) { bool r; lock (_values) r = _values.Remove(key); Save(); return r; }
        public void RemoveAll() { lock (_values) _values.Clear(); Save(); }
    }

    public sealed class HostFileSystem : IFileSystem
    {
        public string AppDataDirectory => HostEssentials.DataDir;
        public string CacheDirectory => Path.Combine(HostEssentials.DataDir, "cache");
        string Package(string f) => Path.Combine(AppContext.BaseDirectory, f);
        /// <summary>
        /// Package files are read from the folder of the running program, not from an app package
        /// as in MAUI.
        /// </summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Package(filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Package(filename)));
    }

    public sealed class HostConnectivity : IConnectivity
    {
        /// <summary>Airplane mode: the phone has no network (--offline).</summary>
        public static bool Offline;
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Offline ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.WiFi };
        public NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;
        /// <summary>
        /// Adding or removing a handler does nothing, so in this stub no change is ever reported,
        /// even when Offline is switched; MAUI's Connectivity raises this event when the network
        /// changes.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    public sealed class HostDeviceInfo : IDeviceInfo
    {
        public string Model => "host";
        public string Manufacturer => "ZenroRix host";
        public string Name => Environment.MachineName;
        public string VersionString => Environment.OSVersion.Version.ToString();
        public Version Version => Environment.OSVersion.Version;
        /// <summary>
        /// Platform and idiom are fixed here as Linux and phone whatever machine runs it, where
        /// MAUI's DeviceInfo reports the real device.
        /// </summary>
        public DevicePlatform Platform => DevicePlatform.Create("Linux");
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    public sealed class HostAppInfo : IAppInfo
    {
        public string PackageName => "com.zenrorix.app";
        public string Name => "ZenroRix";
        public string VersionString => "1.0";
        public Version Version => new(1, 0);
        public string BuildString => "1";
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        /// <summary>
        /// Opens nothing and only prints, where MAUI's AppInfo opens the system settings page of
        /// the app.
        /// </summary>
        public void ShowSettingsUI() => HostEssentials.Say("would open the app's settings");
    }

    public sealed class HostDeviceDisplay : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// A fixed 1080 by 2340 portrait screen whatever the machine's display; KeepScreenOn is
        /// only stored and the change event is never raised, unlike MAUI's DeviceDisplay.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    /// <summary>A fixed position: data/gps.txt "lat;lng", else the centre of São Paulo.</summary>
    public sealed class HostGeolocation : IGeolocation
    {
        Location Here()
        {
            double lat = -23.5505, lng = -46.6333;
            var f = Path.Combine(HostEssentials.DataDir, "gps.txt");
            if (File.Exists(f))
            {
                var p = File.ReadAllText(f).Trim().Split(';');
                lat = double.Parse(p[0].Replace(',', '.'), CultureInfo.InvariantCulture);
                lng = double.Parse(p[1].Replace(',', '.'), CultureInfo.InvariantCulture);
            }
            HostEssentials.Say($"GPS position {lat.ToString(CultureInfo.InvariantCulture)};{lng.ToString(CultureInfo.InvariantCulture)}");
            return new Location(lat, lng) { Timestamp = DateTimeOffset.Now, Accuracy = 10 };
        }

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Here());
        /// <summary>
        /// The request's accuracy and timeout and the cancellation token are ignored and no
        /// permission is asked for, where MAUI's Geolocation asks for location permission and can
        /// throw or return null.
        /// </summary>
        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Here());
        /// <summary>
        /// Listening only sets the flag: LocationChanged and ListeningFailed take no handlers, so
        /// no update ever arrives, unlike MAUI, which raises LocationChanged as the device moves.
        /// </summary>
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) { IsListeningForeground = true; return Task.FromResult(true); }
        public void StopListeningForeground() => IsListeningForeground = false;
        public bool IsListeningForeground { get; private set; }
        public bool IsEnabled => true;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
    }

    public sealed class HostLauncher : ILauncher
    {
        /// <summary>
        /// Every URI is reported as openable, and opening only prints it, where MAUI's Launcher
        /// hands it to the system.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { HostEssentials.Say("would open " + uri); return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) { HostEssentials.Say("would open the file " + request.File?.FullPath); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    public sealed class HostBrowser : IBrowser
    {
        /// <summary>
        /// The launch options are ignored and no browser opens.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { HostEssentials.Say("would open in the browser " + uri); return Task.FromResult(true); }
    }

    /// <summary>Shared files are copied to data/shared/; shared text is printed.</summary>
    public sealed class HostShare : IShare
    {
        public Task RequestAsync(ShareTextRequest r)
        {
            HostEssentials.Say($"share \"{r.Title}\": {r.Text} {r.Uri}".TrimEnd());
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest r) => Files(r.Title, new[] { r.File });
        public Task RequestAsync(ShareMultipleFilesRequest r) => Files(r.Title, r.Files);

        static Task Files(string title, IEnumerable<ShareFile> files)
        {
            var dir = Path.Combine(HostEssentials.DataDir, "shared");
            Directory.CreateDirectory(dir);
            foreach (var f in files)
            {
                var to = Path.Combine(dir, Path.GetFileName(f.FullPath));
                File.Copy(f.FullPath, to, true);
                HostEssentials.Say($"share \"{title}\": {f.FullPath} -> {to}");
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>Camera, gallery and file picker: the files in data/pick/, first by name; none = cancelled.</summary>
    public sealed class HostPicker : IMediaPicker, IFilePicker
    {
        static List<FileResult> Files(string what)
        {
            var dir = Path.Combine(HostEssentials.DataDir, "pick");
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToList() : new();
            HostEssentials.Say(files.Count == 0 ? $"{what}: no file in {dir}, cancelled" : $"{what}: {string.Join(", ", files)}");
            return files.Select(HostFile.Create).ToList();
        }

        /// <summary>
        /// Capture is always reported as supported, and the options and file types are ignored: any
        /// file in the folder is returned, image or not, where MAUI shows the system camera or a
        /// picker limited to the requested types.
        /// </summary>
        public bool IsCaptureSupported => true;
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions o = null) => Task.FromResult(Files("pick photo").FirstOrDefault());
        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions o = null) => Task.FromResult(Files("pick photos"));
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions o = null) => Task.FromResult(Files("camera").FirstOrDefault());
        public Task<FileResult> PickVideoAsync(MediaPickerOptions o = null) => Task.FromResult(Files("pick video").FirstOrDefault());
        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions o = null) => Task.FromResult(Files("pick videos"));
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions o = null) => Task.FromResult(Files("video camera").FirstOrDefault());
        public Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(Files("file picker").FirstOrDefault());
        public Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) => Task.FromResult<IEnumerable<FileResult>>(Files("file picker"));
    }

    /// <summary>
    /// A FileResult that can be read. On plain net10.0, FileResult.OpenReadAsync throws
    /// (NotImplementedInReferenceAssemblyException) and the method it calls, FileBase.PlatformOpenReadAsync,
    /// is internal; so this subclass, made at run time, overrides it to open the file.
    /// </summary>
    public static class HostFile
    {
        static readonly Lazy<Type> _type = new(Make);

        public static FileResult Create(string path)
        {
            var type = Path.GetExtension(path).ToLowerInvariant() switch
            {
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png" => "image/png",
                ".pdf" => "application/pdf",
                ".txt" => "text/plain",
                _ => "application/octet-stream",
            };
            return (FileResult)Activator.CreateInstance(_type.Value, path, type);
        }

        public static Task<Stream> Open(FileBase f) => Task.FromResult<Stream>(File.OpenRead(f.FullPath));

        static Type Make()
        {
            var ab = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("ZenroRixHostFiles"), AssemblyBuilderAccess.Run);
            ab.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor(new[] { typeof(string) }),
                new object[] { typeof(FileBase).Assembly.GetName().Name }));
            var tb = ab.DefineDynamicModule("ZenroRixHostFiles").DefineType("HostFileResult", TypeAttributes.Public, typeof(FileResult));

            var ctor = tb.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string), typeof(string) });
            var il = ctor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_1); il.Emit(OpCodes.Ldarg_2);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string), typeof(string) }));
            il.Emit(OpCodes.Ret);

            var baseOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.NonPublic | BindingFlags.Instance);
            var open = tb.DefineMethod(baseOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Task<Stream>), Type.EmptyTypes);
            il = open.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Call, typeof(HostFile).GetMethod(nameof(Open))); il.Emit(OpCodes.Ret);
            tb.DefineMethodOverride(open, baseOpen);
            return tb.CreateType();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Read by the runtime: lets the dynamic assembly above override an internal member.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        public IgnoresAccessChecksToAttribute(string assemblyName) { AssemblyName = assemblyName; }
        public string AssemblyName { get; }
    }
}
