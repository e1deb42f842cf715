/*
 * Holds a storage whose lists of macros, certificates, aces, acls, modules, USB devices and
 * settings, plus an observer block, are written to and read from XML, while Id, name, dates and
 * flags stay outside the XML. After deserialization SetLogicalConnections and then
 * CreateAceOrderInAcls run, so acls point at the shared Ace objects and record their positions;
 * SortAceByOrder applies that order before serializing. Settings are a flat key list typed through
 * SettingTypeMap and scoped by client type. A reflection walk over virtual properties finds
 * related objects to mark deleted in an Entity Framework context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Framework;

namespace ElvaLor.Enterprise.Entities
{
	/// <summary>
	/// Class to hold serialized storage.
	/// </summary>
	public class Storage
	{
		/// <summary>
		/// Storage in database
		/// </summary>
		[XmlIgnore]
		public int Id { get; set; }

		/// <summary>
		/// Name of storage that posted in database
		/// </summary>
		[XmlIgnore]
		public string Name { get; set; }

		/// <summary>
		/// Description of storage
		/// </summary>
		[XmlIgnore]
		public string Description { get; set; }

		/// <summary>
		/// Date of created
		/// </summary>
		[XmlIgnore]
		public DateTime Created { get; set; }

		[XmlArray("Macroses")]
		[XmlArrayItem(ElementName = "Macro")]
		public virtual List<Macros> Macroses { get; set; }

		[XmlArray("Certificates")]
		[XmlArrayItem(ElementName = "Cert")]
		public virtual List<Certificate> Certificates { get; set; }

		[XmlArray("Aces")]
		[XmlArrayItem(ElementName = "Ace")]
		public virtual List<Ace> Aces { get; set; }

		[XmlArray("Acls")]
		[XmlArrayItem(ElementName = "Acl")]
		public virtual List<Acl> Acls { get; set; }

		[XmlArray("RealModulesIdentity")]
		[XmlArrayItem(ElementName = "Module")]
		public virtual List<ModuleIdentity> ModuleIdentities { get; set; }

		[XmlArray("USBs")]
		[XmlArrayItem(ElementName = "USB")]
		public virtual List<Usb> Usbs { get; set; }

		[XmlArray("Settings")]
		[XmlArrayItem(ElementName = "Setting")]
		public virtual List<Setting> Settings { get; set; }

		[XmlIgnore]
		public virtual List<OrganizationUnit> OrganizationUnits { get; set; }

		[XmlElement("Observer")]
		public virtual DLPObservationSettings ObservationSettings { get; set; }

		[NotMapped]
		public virtual List<NamedGroup> NamedGroups { get; set; }

		[NotMapped]
		public virtual Profile Profile { get; set; }

        [NotMapped]
		[XmlIgnore]
		public bool NeedSerializeSettings { get; set; }

		[XmlIgnore]
		public bool IsCustom { get; set; }

        [XmlIgnore]
        public bool IsUsed { get; set; }

        /// <summary>
        /// Copies by round-tripping through XML, so only serialized members survive. Id, Name,
        /// Description, Created, OrganizationUnits and the flags take the constructor defaults, and
        /// links and ace order are rebuilt as after a load.
        /// </summary>
        public Storage Clone()
		{
			var serializedSource = Xml<Storage>.ToString(this);
			var result = Xml<Storage>.FromString(serializedSource);
			result.SetLogicalConnections();
			result.CreateAceOrderInAcls();
			return result;
		}

		/// <summary>
		/// Returns true only when it had to create the list, telling callers the list started
		/// empty.
		/// </summary>
		private bool CreateSettingsIfNeeded()
		{
			if (Settings == null)
			{
				Settings = new List<Setting>();
				return true;
			}
			return false;
		}

		private void DeleteSettingIfExist(string key)
		{
			Settings?.RemoveAll(s => s.Key == key);
		}

		/// <summary>
		/// For each relationship an acl reports, appends the first top-level Ace with the same Uid,
		/// so acls share Ace instances with Aces. Returns false at the first Uid with no match,
		/// leaving later relationships and acls unlinked.
		/// </summary>
		private bool SetLogicalConnectionsInAcls()
		{
			foreach (var acl in Acls)
			{
				foreach (var relationship in acl.GetRelationships())
				{
					acl.Aces ??= new List<Ace>();
					try
					{
						acl.Aces.Add(Aces.First(a => a.Uid == relationship.Uid));
					}
					catch (InvalidOperationException)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Sets not serialized profiles to aces in acls
		/// </summary>
		/// <returns>true if connections set successfully</returns>
		public bool SetLogicalConnectionsInGroups()
		{
			// Every ace's GroupId must match exactly one group's Id or Single throws; the group
			// with Id 0 added by UpgradeStorage covers a GroupId of 0. Group ace lists are emptied
			// first, and the result is always true.
			foreach (var group in NamedGroups)
			{
				group.Aces.Clear();
			}

			foreach (var ace in Aces)
			{				
				ace.Group = NamedGroups.Single(g => g.Id == ace.GroupId);
			}

			return true;
		}

		/// <summary>
		/// Numbers each acl's Aces from 0 in their current order; for example Aces [A, B, C] get 0,
		/// 1, 2. Entries are appended to any existing AcesOrder, so it expects that list to be
		/// empty or absent, as after deserialization.
		/// </summary>
		public void CreateAceOrderInAcls()
		{
			foreach (var acl in Acls)
			{
				acl.AcesOrder ??= new List<AceOrder>();
				var index = 0;
				foreach (var ace in acl.Aces)
				{
					acl.AcesOrder.Add(new AceOrder { IndexNumber = index++, Ace = ace, Acl = acl});
				}
			}
		}

		/// <summary>
		/// Rebuilds each acl's Aces from AcesOrder: aces without an order entry are dropped and the
		/// rest sorted by IndexNumber. byReference matches entries by object identity, false
		/// matches by Uid. Example: entries B=0, A=1 with Aces [A, B, C] give [B, A].
		/// </summary>
		public void SortAceByOrder(bool byReference)
		{
			if (Acls == null)
			{
				return;
			}
			foreach (var acl in Acls)
			{
				if (acl.Aces != null && acl.AcesOrder != null)
				{
					var order = acl.AcesOrder;
					acl.Aces = acl.Aces.Where(p => order.Any(q => byReference ? q.Ace == p : q.Ace.Uid == p.Uid))
						.OrderBy(p => order.First(q => byReference ? q.Ace == p : q.Ace.Uid == p.Uid).IndexNumber).ToList();
				}
			}
		}

		/// <summary>
		/// Adds each default whose key is absent and leaves existing values untouched; a null or
		/// empty list changes nothing. Always returns true.
		/// </summary>
		public bool UpgradeStorageSettings(List<Setting> defaultSettings)
		{
			if ((defaultSettings?.Count ?? 0) > 0)
			{
				// ReSharper disable once PossibleNullReferenceException
				var settingsLookup = Settings.ToLookup(p => p.Key);
				var toInsert = defaultSettings.Where(p => !settingsLookup.Contains(p.Key));
				foreach (var s in toInsert)
				{
					AddSettingRaw(s.Key, s.Type, s.Value, (ClientType)s.ClientType);
				}
			}
			return true;
		}

		/// <summary>
		/// Guarantees at least one group, Id 0 named "No profile", so aces with GroupId 0 can be
		/// resolved.
		/// </summary>
		public bool UpgradeStorage()
		{
			NamedGroups ??= new List<NamedGroup>();
			if (NamedGroups.Count == 0)
			{
				NamedGroups.Add(new NamedGroup() {Id = 0, Name = "No profile"});
			}
			return true;
		}


		/// <summary>
		/// Sets all deserialized connections
		/// </summary>
		/// <returns>true if connections set successfully</returns>
		public bool SetLogicalConnections()
		{
			// Runs first so the default group exists before the group lookup.
			UpgradeStorage();
			var aclsLinked = SetLogicalConnectionsInAcls();
			SetLogicalConnectionsInGroups();
			// Only the acl linking result is reported; group linking throws on a mismatch rather
			// than returning false.
			return aclsLinked;
		}

		/// <summary>
		/// Add setting to storage in raw (string) format
		/// </summary>
		/// <param name="key">Setting key</param>
		/// <param name="type">Setting type</param>
		/// <param name="value">Setting value</param>
		/// <param name="clientType">Type of client setting belongs to</param>
		public void AddSettingRaw(string key, int type, string value, ClientType clientType)
		{
			// An existing list may already hold the key; every entry with it is removed, whatever
			// its client type, so the new entry replaces them.
			if (!CreateSettingsIfNeeded())
			{
				DeleteSettingIfExist(key);
			}
			// IsDlp mirrors whether clientType is Dlp, alongside the numeric ClientType.
			Settings.Add(new Setting {Key = key, Type = type, Value = value, IsDlp = clientType == ClientType.Dlp, ClientType=(int)clientType});
		}

		/// <summary>
		/// Add settings to storage
		/// </summary>
		/// <typeparam name="T">Setting value's type</typeparam>
		/// <param name="key">Setting key</param>
		/// <param name="value">Setting value</param>
		/// <param name="clientType">Type of client setting belongs to</param>
		/// <returns>True if setting was added</returns>
		public bool AddSetting<T>(string key, T value, ClientType clientType)
		{
			// Looks up the SettingType that SettingTypeMap maps to T; a type with no entry is
			// refused with false. The value is stored through ToString.
			if (SettingTypeMap.Map.ContainsValue(typeof(T)))
			{
				var type = (int)SettingTypeMap.Map.First(a => a.Value == typeof(T)).Key;
				AddSettingRaw(key, type, value.ToString(), clientType);
				return true;
			}
			return false;
		}

		private Setting GetFirstSetting(string key, ClientType clientType)
		{
			// A stored ClientType of 0 is matched by the IsDlp flag instead: it matches Dlp
			// requests when IsDlp is true and all other client types when false. Otherwise the
			// stored number must equal the requested client type.
			return Settings?.FirstOrDefault(s => s.Key == key &&(s.ClientType==0 ? s.IsDlp == (clientType == ClientType.Dlp) : s.ClientType == (int)clientType));
		}

        public string GetSettingValue(string key, ClientType clientType)
        {
            return GetFirstSetting(key, clientType)?.Value;
        }

		/// <summary>
		/// Get setting value from storage
		/// </summary>
		/// <typeparam name="T">Setting value's type</typeparam>
		/// <param name="key">Setting key</param>
		/// <param name="clientType">Type of client setting belongs to</param>
		/// <returns></returns>
        public T GetSetting<T>(string key, ClientType clientType)
        {
			var setting = GetFirstSetting(key, clientType);
	        if (setting == null)
	        {
				return (T)(object)null;
			}
				
	        var type = (SettingType) setting.Type;
	        // Parses only when the stored type maps to exactly T; a mismatch, or a type not in the
	        // switch, falls through to the null result. Example: a setting stored as Int32 read
	        // with T = string gives null.
	        if (SettingTypeMap.Map.ContainsKey(type) && typeof(T) == SettingTypeMap.Map[type])
	        {
		        switch (type)
		        {
			        case SettingType.Int32:
				        return (T)(object)int.Parse(setting.Value);
			        case SettingType.Double:
				        return (T) (object) double.Parse(setting.Value);
			        case SettingType.String:
				        return (T) (object) setting.Value;
			        case SettingType.Int64:
				        return (T) (object) long.Parse(setting.Value);
		        }
	        }
	        return (T)(object)null;
        }

		/// <summary>
		/// Check settings existance
		/// </summary>
		/// <typeparam name="T">Setting type</typeparam>
		/// <param name="key">Setting key</param>
		/// <param name="clientType">Type of client setting belongs to</param>
		/// <returns>True if setting present</returns>
		public bool SettingPresent<T>(string key, ClientType clientType)
        {
            var setting = GetFirstSetting(key, clientType);
            // Checks the type first, so a mismatch returns false without parsing.
            if (setting == null || !SettingTypeMap.Map.ContainsKey((SettingType)setting.Type) || SettingTypeMap.Map[(SettingType)setting.Type] != typeof(T))
            {
                return false;
            }
            return GetSetting<T>(key, clientType) != null;
        }

		/// <summary>
		/// Check setting present
		/// </summary>
		/// <typeparam name="T">Setting value's type</typeparam>
		/// <param name="key">Setting key</param>
		/// <param name="clientType">Type of client setting belongs to</param>
		/// <param name="value">Setting's value</param>
		/// <returns></returns>
		public bool SettingPresentAndHasValue<T>(string key, ClientType clientType, T value)
        {
            var existingValue = GetSetting<T>(key, clientType);
            // Compares through the caller's value, which must implement IComparable; otherwise the
            // result is false even for equal values.
            return existingValue != null && value is IComparable comparableV && comparableV.CompareTo(existingValue) == 0;
        }

		/// <summary>
		/// Delete setting from storage with context
		/// </summary>
		/// <param name="settingName">Setting key</param>
		/// <param name="context">Db context</param>
		/// <returns></returns>
        public bool DeleteSetting(string settingName, DbContext context = null)
        {
	        // Removes every setting with this key and reports whether any was removed.
	        var forDelete = Settings.Where(s => s.Key == settingName);
            return Settings.RemoveAll(s => forDelete.Any(p => p == s)) > 0;
        }

		public IList<string> GetServerIpsAsList()
		{
			CreateSettingsIfNeeded();

			// Server addresses are settings whose key starts with the ServerTarget resource text,
			// compared ordinally.
			return Settings.Where(p => p.Key.IndexOf(Properties.Resources.ServerTarget, StringComparison.Ordinal) == 0).Select(q => q.Value).ToList();
		}

		public void AddServerIp(string ip)
		{
			var index = 0;
			if (!CreateSettingsIfNeeded())
			{
				// The next suffix is the count of existing ServerTarget keys; with two present the
				// new key ends in 2 and ServerCount becomes "3". A freshly created list starts at
				// 0.
				index = Settings.Count(s => s.Key.IndexOf(Properties.Resources.ServerTarget, StringComparison.Ordinal) == 0);
			}
			AddSettingRaw($"{Properties.Resources.ServerTarget}{index}", (int)SettingType.String, ip, ClientType.Common);
			AddSettingRaw(Properties.Resources.ServerCount, (int)SettingType.Int32, $"{index+1}", ClientType.Common);
		}

		public void CleanServerIps(DbContext context = null)
		{
			if (Settings == null)
			{
				return;
			}
			var forDeletion = new List<Setting>();
			// Gathers every ServerTarget-prefixed entry plus the ServerCount entry, then removes
			// them in one pass.
			forDeletion.AddRange(Settings.Where(s => s.Key.IndexOf(Properties.Resources.ServerTarget, StringComparison.Ordinal) == 0));
			forDeletion.AddRange(Settings.Where(s => s.Key == Properties.Resources.ServerCount));
			Settings.RemoveAll(s => forDeletion.Any(d => d == s));
		}

		/// <summary>
		/// Follows only class instances: null, value types, strings and OrganizationUnit are
		/// skipped, so organization units are never collected. The set's Add result stops
		/// revisiting an object already seen, which ends cycles between objects.
		/// </summary>
		private static void AddPropertyAndContinueCollect(object value, ISet<object> accumulator)
		{
			if (value == null)
			{
				return;
			}
			var valueType = value.GetType();
			if (!valueType.IsClass || valueType == typeof(string) || valueType == typeof(OrganizationUnit))
			{
				return;
			}
			if (accumulator.Add(value))
			{
				CollectDependencies(value, accumulator);
			}
		}

		private static void CollectDependencies(object target, ISet<object> accumulator)
		{
			var targetType = target.GetType();
			var props = targetType.GetProperties();
			if (!props.Any())
			{
				return;
			}
			// Follows only non-indexed properties with virtual getters; for a collection its items
			// are visited, not the collection object itself.
			foreach (var property in props.Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod().IsVirtual))
			{
				var value = property.GetValue(target);
				if (value != null)
				{
					if (value is ICollection collection)
					{
						foreach (var item in collection)
						{
							AddPropertyAndContinueCollect(item, accumulator);
						}
						continue;
					}
					AddPropertyAndContinueCollect(value, accumulator);
				}
			}
		}

		/// <summary>
		/// The storage itself is not added, only what it reaches, and each reached object is marked
		/// Deleted in the given context; nothing is saved here.
		/// </summary>
		public void MarkForDeleteAllDependencies(DbContext context)
		{
			var accumulator = new HashSet<object>();
			CollectDependencies(this, accumulator);
			foreach (var obj in accumulator)
			{
				context.Entry(obj).State = EntityState.Deleted;
			}
		}

		public Storage()
		{
			// New storages are used, not custom, and serialize settings; deserialization and Clone
			// also start from these values.
			NeedSerializeSettings = true;
			IsCustom = false;
			IsUsed = true;
		}

        /// <summary>
		/// Marks entity as DELETED
		/// </summary>
		public void MarkAsDeleted()
		{
			// Soft delete: only IsUsed is cleared.
			IsUsed = false;
		}

		public override bool Equals(object obj)
		{
			// Equality and hash use Id alone, so two storages with the same Id, including two
			// unsaved ones both at 0, are equal.
			var ret = obj as Storage;
			if (ret != null)
			{
				return ret.Id.Equals(Id);
			}

			return false;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
