// Replacement for the EasyStorage library (PlayerSaveDevice), which is not served as a package.
// The save device of a player is a folder on this machine:
//   $SPACEPIRATES_DATA, else $XDG_DATA_HOME, else ~/.local/share; then <container>/<player>.
// PromptForDevice selects it without a dialog. Load and Save do synchronous file I/O through the
// game's callbacks; a missing or unreadable file throws, as the callers expect.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace SpacePirates
{
    public enum SaveDeviceEventResponse
    {
        Force,
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response;
    }

    public class PlayerSaveDevice : GameComponent
    {
        readonly string folder;

        /// <summary>Raised when the selector is cancelled; it has no dialog, so never here.</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;

        /// <summary>Raised when the storage goes away; a folder does not, so never here.</summary>
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;

        public PlayerSaveDevice(string containerName, PlayerIndex player)
            : base(null)
        {
            string root = Environment.GetEnvironmentVariable("SPACEPIRATES_DATA");
            if (string.IsNullOrEmpty(root))
                root = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
            folder = Path.Combine(root, containerName, player.ToString());
        }

        public bool HasValidStorageDevice { get; private set; }

        public void PromptForDevice()
        {
            Directory.CreateDirectory(folder);
            HasValidStorageDevice = true;
        }

        public bool FileExists(string fileName)
        {
            return HasValidStorageDevice && File.Exists(Path.Combine(folder, fileName));
        }

        public void Load(string fileName, Action<StreamReader> loadAction)
        {
            if (!HasValidStorageDevice)
                throw new InvalidOperationException("No storage device is selected.");
            using (StreamReader reader = new StreamReader(Path.Combine(folder, fileName)))
                loadAction(reader);
        }

        public bool Save(string fileName, Action<StreamWriter> saveAction)
        {
            if (!HasValidStorageDevice)
                throw new InvalidOperationException("No storage device is selected.");
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, fileName), false))
                saveAction(writer);
            return true;
        }
    }
}
