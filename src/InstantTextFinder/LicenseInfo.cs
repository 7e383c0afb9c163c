/*
 * Holds an install's licence record and stores it as XML. CreateTrialFile writes a new record
 * stamped with the current time and a new GUID key. Load reads that record back.
 * GetRemainingTrialDays turns the stored install time into a count of trial days left.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace InstantTextFinder
{
	[Serializable]
	public class LicenseInfo
	{
		public LicenseInfo()
		{
			// Tick zero is far in the past, so a record with no install time gives -1 trial days.
			this.InstalledDate = new DateTime(0L);
			this.LicensedTo = string.Empty;
			this.EmailAddress = string.Empty;
			this.MaxUser = string.Empty;
		}

		public DateTime InstalledDate { get; set; }

		public string LicensedTo { get; set; }

		public string EmailAddress { get; set; }

		public string MaxUser { get; set; }

		public string HashSet { get; set; }

		internal int GetRemainingTrialDays()
		{
			if (!string.IsNullOrEmpty(this.LicensedTo))
			{
				return int.MaxValue;
			}
			// Example: installed 10 days ago gives -10 + 30 = 20. An install time more than a day
			// in the future gives over 31, and one more than 30 days ago gives below zero; both
			// return -1.
			int daysLeft = (this.InstalledDate - DateTime.Now).Days + 30;
			if (daysLeft > 31 || daysLeft < 0)
			{
				return -1;
			}
			return daysLeft;
		}

		/// <summary>
		/// the install's activation key
		/// </summary>
		internal string GetActivationKey()
		{
			return this.HashSet;
		}

		/// <summary>
		/// creates the trial licence file: installed now, with a new activation key
		/// </summary>
		internal static void CreateTrialFile(string path)
		{
			LicenseInfo license = new LicenseInfo();
			license.InstalledDate = DateTime.Now;
			license.HashSet = Guid.NewGuid().ToString("N").ToUpperInvariant();
			using (FileStream stream = File.Create(path))
			{
				new XmlSerializer(typeof(LicenseInfo)).Serialize(stream, license);
			}
		}

		/// <summary>
		/// loads the licence file
		/// </summary>
		internal static LicenseInfo Load(string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return (LicenseInfo)new XmlSerializer(typeof(LicenseInfo)).Deserialize(stream);
			}
		}
	}
}
