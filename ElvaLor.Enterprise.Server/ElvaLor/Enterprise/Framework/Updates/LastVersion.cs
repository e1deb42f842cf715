using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Framework.Updates
{
	/// <summary> The object containing information about all available modules in their latest versions. </summary>
	[Serializable]
	[XmlRoot("Updater")]
	public class LastVersion
	{
		/// <summary> Collection of available modules. </summary>
		[XmlArray("Modules")]
		[XmlArrayItem("Module", typeof(UpdateModule))]
		public Collection<UpdateModule> Modules = new();
	}

	/// <summary> Structure that stores information about the module. </summary>
	[Serializable]
	public class UpdateModule
	{
		/// <summary> Client product ID (4:bits - region code, 4:bits - mask): 0x00000001 - agent(service).
		/// Client operation system type (8:bits - OS type): 0x00000000 - undefine, 0x00000100 - Windows, 0x00000200 - Linux, 0x00000400 - macOS, 0x00000800 - Android, 0x00001000 - iOS.
		/// Client bitness (15:bits, 1:point): 0x00007000 - undefine, 0x00004000 - x86, 0x00002000 - x64. </summary>
		[XmlAttribute] public Int32 ProductId;
		/// <summary> The value of the setting configured on the console, determines which version will be used client. </summary>
		[XmlAttribute] public String Value;
		/// <summary> Version. </summary>
		[XmlAttribute] public String Version;
		/// <summary> Build of the version. </summary>
		[XmlAttribute] public String Build;
		/// <summary> Module size. </summary>
		[XmlAttribute] public Int32 Size;
		/// <summary> Module name. </summary>
		[XmlAttribute] public String Name;
		/// <summary> Module description. </summary>
		[XmlAttribute] public String Description;
		/// <summary> MD5 hash of the module file. </summary>
		[XmlAttribute] public String MD5;
		/// <summary> Command executed after the file is loaded into the client. No arguments are passed to the command. </summary>
		[XmlAttribute] public String Command;
	}
}
