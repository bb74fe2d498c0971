/*
 * Keeps game progress and game number in a two-int struct and mirrors it to one file in Steam
 * Remote Storage. Each property setter updates memory and then writes the whole struct;
 * Synchronize replaces the in-memory struct with the file's contents. When Steam is not
 * initialized, both steps return early and values live only in memory. Values read before
 * Synchronize are zero.
 */
using System;
using System.Runtime.InteropServices;
using Steamworks;
using Fentalia;

namespace Fentalia
{
    public class SteamStorageProvider : IStorageProvider
    {
        private const string FileName = "steam_data.dat";
        private SteamData _steamData;

        public SteamStorageProvider()
        {
            _steamData = new SteamData();
        }

        /// <summary>
        /// Sequential layout fixes the field order, so the file holds GameProgress then GameNumber
        /// as two 4-byte ints, 8 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SteamData
        {
            public int GameProgress;
            public int GameNumber;
        }

        public int GameProgress
        {
            get { return _steamData.GameProgress; }
            set
            {
                _steamData.GameProgress = value;
                WriteSteamData();
            }
        }

        public int GameNumber
        {
            get { return _steamData.GameNumber; }
            set
            {
                _steamData.GameNumber = value;
                WriteSteamData();
            }
        }

        public void Synchronize()
        {
            if (!SteamManager.Initialized)
            { return; }


            // Without a saved file, the in-memory values stay as they are (zero for a new
            // instance).
            if (!SteamRemoteStorage.FileExists(FileName))
            { return; }


            byte[] data = new byte[Marshal.SizeOf(typeof(SteamData))];
            // The buffer is sized to the struct; a shorter file leaves its remaining bytes zero.
            SteamRemoteStorage.FileRead(FileName, data, data.Length);

            _steamData = SteamDataFromBytes(data);
        }

        private void WriteSteamData()
        {
            if (!SteamManager.Initialized)
            { return; }

            byte[] data = SteamDataToBytes(_steamData);
            SteamRemoteStorage.FileWrite(FileName, data, data.Length);
        }

        private byte[] SteamDataToBytes(SteamData data)
        {
            int size = Marshal.SizeOf(data);
            byte[] arr = new byte[size];

            // Converts through a temporary unmanaged block: the struct is marshalled into it,
            // copied into the array, and the block is freed.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(data, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }

        private SteamData SteamDataFromBytes(byte[] arr)
        {
            SteamData data = new SteamData();
            int size = Marshal.SizeOf(data);
            IntPtr ptr = Marshal.AllocHGlobal(size);

            // Reverse of SteamDataToBytes; arr must hold at least the struct's size.
            Marshal.Copy(arr, 0, ptr, size);

            data = (SteamData)Marshal.PtrToStructure(ptr, data.GetType());
            Marshal.FreeHGlobal(ptr);
            return data;
        }
    }
}
