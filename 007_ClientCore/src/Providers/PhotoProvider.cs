/*
 * Makes sure a person's photo exists in the application's Photos folder with the server's
 * timestamp. When the local copy is missing or its write time differs, it downloads the photo
 * through the injected remote file provider.
 */
using System;
using System.IO;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Helpers;

namespace Client.Core.Providers
{
    public class PhotoProvider
    {
        private readonly IRemoteFileProvider _provider;
        public PhotoProvider(IRemoteFileProvider provider)
        {
            _provider = provider;
        }
        
        public bool EnsurePhoto(ICompositePerson person)
        {
            var path = GetPhotoPath(person);
            if (!person.HasPhoto) return false;
            if (File.Exists(path) && File.GetLastWriteTimeUtc(path) == person.PhotoTime) return true;
            if (!_provider.TryDownloadFile(path, $"Photos\\{person.PhotoName}", out var time)) return false;
            // A download counts only when the write time the provider reports equals PhotoTime.
            // Otherwise the method returns false, even though the download itself succeeded.
            return time == person.PhotoTime;
        }
        
        public string GetPhotoPath(ICompositePerson person) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Photos\\", person.PhotoName);
    }
}
