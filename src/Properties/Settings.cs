/*
 * Gives typed access to four per-user settings through one shared instance backed by
 * ApplicationSettingsBase; each property reads and writes the indexer entry of the same name and
 * casts it to its type.
 */
using System;
using System.Configuration;

namespace MegaVeresiyeTakip.Properties
{
    // Kullanıcı ayarları (Beni Hatırla, deneme başlangıcı, lisans durumu, yedekleme klasörü)
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that concurrent reads and writes through Default are
        /// serialized.
        /// </summary>
        private static readonly Settings varsayilan = (Settings)Synchronized(new Settings());

        public static Settings Default => varsayilan;

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string KayitliKullanici
        {
            get => (string)this["KayitliKullanici"];
            set => this["KayitliKullanici"] = value;
        }

        // Hiç açılmadıysa DateTime.MinValue kalır
        [UserScopedSetting]
        [DefaultSettingValue("0001-01-01T00:00:00")]
        public DateTime FirstRunDate
        {
            get => (DateTime)this["FirstRunDate"];
            set => this["FirstRunDate"] = value;
        }

        /// <summary>
        /// The default is False, so a fresh user profile counts as unlicensed and MainWindow falls
        /// back to the trial-day check.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsLicensed
        {
            get => (bool)this["IsLicensed"];
            set => this["IsLicensed"] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string YedeklemeYolu
        {
            get => (string)this["YedeklemeYolu"];
            set => this["YedeklemeYolu"] = value;
        }
    }
}
