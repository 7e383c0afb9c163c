using System;

namespace InstantTextFinder
{
	[Serializable]
	public class LicenseInfo
	{
		public LicenseInfo()
		{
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
			int daysLeft = (this.InstalledDate - DateTime.Now).Days + 30;
			if (daysLeft > 31 || daysLeft < 0)
			{
				return -1;
			}
			return daysLeft;
		}
	}
}
