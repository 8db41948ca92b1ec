/*
 * Holds one local installer file found for a tool: its name without extension, full path, the
 * version and minimum DLL version read from the path, whether that version equals the tool's
 * installed version, and a link back to the owning tool. Only Version, MinDllVersion and
 * IsInstalledVersion raise change notifications.
 */
namespace ElvoNor.Models.ZentalioTools
{
    public class ZentalioToolInstaller : ModelBase
    {
        private string _version;
        private string _minDllVersion;
        private bool _isInstalledVersion;
        public string Name { get; set; }
        public string Path { get; set; }
        public string Version
        {
            get => _version;
            set
            {
                _version = value;
                OnPropertyChanged(nameof(Version));
            }
        }
        public string MinDllVersion
        {
            get => _minDllVersion;
            set
            {
                _minDllVersion = value;
                OnPropertyChanged(nameof(MinDllVersion));
            }
        }

        public bool IsInstalledVersion
        {
            get => _isInstalledVersion;
            set
            {
                _isInstalledVersion = value;
                OnPropertyChanged(nameof(IsInstalledVersion));
            }
        }

        public ZentalioTool ZentalioTool { get; set; }
    }
}
