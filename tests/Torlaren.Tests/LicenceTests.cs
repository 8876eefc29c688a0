using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.Essential;
using Newtonsoft.Json;
using Server.Core.Communication;
using Xunit;
using Stream = Calsavex.NIS.Common.Stream;

namespace Torlaren.Tests
{
    /// <summary>
    /// S3: the licence as the server's timer applies it (TorlarenLicense.updateKeyPolicy, then the
    /// policy over AppObjects). The Rockey4ND stand-in finds no dongle, so License.dat or the demo
    /// licence decides.
    /// </summary>
    public class LicenceTests
    {
        private static readonly string LicenceFile = AppDomain.CurrentDomain.BaseDirectory + "\\License.dat";

        [Fact]
        public void WithoutDongleOrLicenceFileTheDemoExpiresLicensedObjectsOnly()
        {
            Assert.False(File.Exists(LicenceFile));
            var connections = Kernel.Instance.Connections;
            Kernel.Instance.Connections = Connections.Instance;
            var configFiles = new[] { typeof(AppObjects), typeof(GroupsWithUsers) }.Select(t => Loader.GetFileName(t))
                .ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
            var stream = new Stream("camera 1", 0) { Id = 900001 };
            var shot = new StreamShot { Id = 900002, Name = "camera 1 shot" };
            try
            {
                AppObjects.Instance.AddAppObject(stream);
                AppObjects.Instance.AddAppObject(shot);
                Assert.True(AppObjects.Instance.Save());

                TorlarenLicense.updateKeyPolicy();
                TorlarenLicense.keyPolicy.SetLicenseToAppObjects();

                Assert.True(TorlarenLicense.keyPolicy.IsDemo());
                Assert.True(CurrentLicenseSetting.IsProgramDemo);
                Assert.Equal(1, TorlarenLicense.keyPolicy.ClientsNumber);
                Assert.Equal(0, TorlarenLicense.keyPolicy.ElementsNumber);
                Assert.True(stream.IsLicenseExpired);
                Assert.False(shot.IsLicenseExpired);
                Assert.Equal(0, TorlarenLicense.keyPolicy.UsedElementsNumber);
            }
            finally
            {
                // The registry's own removal (Replace) logs through the WPF-coloured AppLog, which
                // cannot load under Mono: the two objects are taken out of its dictionary directly.
                var registry = (ConcurrentDictionary<long, AppObject>)typeof(AppObjects)
                    .GetField("concurrentDictionaryAppObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppObjects.Instance);
                registry.TryRemove(stream.Id, out _);
                registry.TryRemove(shot.Id, out _);
                AppObjects.Instance.Save();
                Kernel.Instance.Connections = connections;
                foreach (var file in configFiles)
                {
                    if (file.Value == null)
                        File.Delete(file.Key);
                    else
                        File.WriteAllBytes(file.Key, file.Value);
                }
            }
        }

        [Fact]
        public void LicenceFileMadeForAnotherHardwareIdIsRefused()
        {
            var setting = SingletonServerSetting.Instance;
            var forOtherMachine = new PATorlarenAvailableDeviceKeyPolicy(new byte[1000]);
            forOtherMachine.setlicenseGuidToAdditional(setting.LicenseGuid);
            forOtherMachine.setHardIdToAdditional("other machine " + setting.HardwareId);
            Assert.False(File.Exists(LicenceFile));
            try
            {
                File.WriteAllText(LicenceFile, forOtherMachine.encryptLicense(JsonConvert.SerializeObject(forOtherMachine)));
                var read = (PATorlarenAvailableDeviceKeyPolicy)new PATorlarenAvailableDeviceKeyPolicy().decryptLicense(File.ReadAllText(LicenceFile));
                Assert.Equal(setting.LicenseGuid, read.noHardwareKeyInfo.licenseGuid);

                TorlarenLicense.updateKeyPolicy();

                Assert.True(TorlarenLicense.keyPolicy.IsDemo());
                Assert.True(CurrentLicenseSetting.IsProgramDemo);
            }
            finally
            {
                File.Delete(LicenceFile);
            }
        }
    }
}
