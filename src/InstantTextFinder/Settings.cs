using System.IO;
using System.Xml.Serialization;

namespace InstantTextFinder
{
	/// <summary>
	/// the preferences, kept in the settings file
	/// </summary>
	public class Settings
	{
		public Settings()
		{
			this.MaxFileSizeToIndexInKB = 1024;
			this.SkipExtensions = ".dll;.exe;.zip";
			this.MonitorOpenedFileChange = true;
		}

		public int MaxFileSizeToIndexInKB { get; set; }

		public string SkipExtensions { get; set; }

		public bool MonitorOpenedFileChange { get; set; }

		public bool EvaluationMode { get; set; }

		/// <summary>
		/// loads the settings file, or the defaults when there is none
		/// </summary>
		internal static Settings Load(string path)
		{
			if (!File.Exists(path))
			{
				return new Settings();
			}
			using (FileStream stream = File.OpenRead(path))
			{
				return (Settings)new XmlSerializer(typeof(Settings)).Deserialize(stream);
			}
		}

		/// <summary>
		/// writes the settings file
		/// </summary>
		internal void Save(string path)
		{
			using (FileStream stream = File.Create(path))
			{
				new XmlSerializer(typeof(Settings)).Serialize(stream, this);
			}
		}
	}
}
