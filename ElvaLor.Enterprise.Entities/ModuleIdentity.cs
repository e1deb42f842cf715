/*
 * Describes a watched module: its identity, account, flags and thresholds, plus the Paths, VerInfo
 * and Access objects it owns, all laid out for XmlSerializer and the database mapping. Flag
 * properties are written to XML only when nonzero, and AccountValue turns the Account enum into an
 * integer attribute and back. Clone copies every property and asks each owned object to clone
 * itself. CompareTo decides whether two identities are equivalent by checking a chosen subset of
 * fields rather than all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ElvaLor.Enterprise.Entities
{
    public class ModuleIdentity
    {
        /// <summary>
        /// Database key only; it is not written to or read from XML.
        /// </summary>
        [XmlIgnore]
        public int Id { get; set; }

        [XmlAttribute("uid")]
        public int Uid { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlIgnore]
        public ProcessAccount Account { get; set; }

        /// <summary>
        /// Carries Account in XML as an integer and is not stored in the database, while Account is
        /// stored but skipped by the serializer.
        /// </summary>
        [XmlAttribute("account")]
        [NotMapped]
        public int AccountValue
        {
            get => (int)Account;
            // Only the integer equal to AccountSandBox maps back to that member; every other
            // number, including unknown ones read from a file, becomes AccountDefault.
            set => Account = value == (int)ProcessAccount.AccountSandBox
                ? ProcessAccount.AccountSandBox
                : ProcessAccount.AccountDefault;
        }
        [XmlAttribute("setwatchingpid")]
        public int SetWatchingPid { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize methods by naming convention; here and below, a zero
        /// flag leaves its attribute out of the XML entirely.
        /// </summary>
        public bool ShouldSerializeSetWatchingPid() => SetWatchingPid != 0;

        [XmlAttribute("system")]
        public int System { get; set; }
        public bool ShouldSerializeSystem() => System != 0;

        [XmlAttribute("critical")]
        public int Critical { get; set; }
        public bool ShouldSerializeCritical() => Critical != 0;

        [XmlAttribute("allowedAutorun")]
        [NotMapped]
        public int IsAllowedAutorun { get; set; }
        public bool ShouldSerializeIsAllowedAutorun() => IsAllowedAutorun != 0;

        [XmlAttribute("mustPresentSys")]
        public int MustPresentSys { get; set; }
        public bool ShouldSerializeMustPresentSys() => MustPresentSys != 0;

        [XmlAttribute("mustPresentLogin")]
        public int MustPresentLogin { get; set; }
        public bool ShouldSerializeMustPresentLogin() => MustPresentLogin != 0;

        [XmlAttribute("threshold")]
        public int Threshold { get; set; }

        [XmlAttribute("comment")]
        public string Comment { get; set; }

        [XmlAttribute("saveHistory")]
        public int SaveHistory { get; set; }

        /// <summary>
        /// Having no XML attributes, these owned objects are serialized as child elements named
        /// after each property.
        /// </summary>
        public virtual Paths Paths { get; set; }
        public virtual VerInfo VerInfo { get; set; }
        public virtual Access Access { get; set; }

        /// <summary>
        /// Owned objects are cloned through their own Clone methods rather than shared, so editing
        /// the copy's paths leaves this instance untouched; Paths, VerInfo and Access must be
        /// non-null or the call throws.
        /// </summary>
        public ModuleIdentity Clone()
        {
            return new ModuleIdentity
            {
                Critical = Critical,
                Id = Id,
                Name = Name,
                Account = Account,
                SetWatchingPid = SetWatchingPid,
                System = System,
                SaveHistory = SaveHistory,
                Uid = Uid,
                Threshold = Threshold,
                Comment = Comment,
                Paths = Paths.Clone(),
                VerInfo = VerInfo.Clone(),
                Access = Access.Clone(),
                IsAllowedAutorun = IsAllowedAutorun,
                MustPresentSys = MustPresentSys,
                MustPresentLogin = MustPresentLogin
            };
        }

        /// <summary>
        /// Returns true when m matches this instance on Comment, path names, version attributes,
        /// SetWatchingPid, SaveHistory, Account and Access.Default; Uid, Name, Threshold, System,
        /// Critical and the other flags are not compared. Both sides need non-null Paths with
        /// ModulePaths, VerInfo with Attributes, and Access.
        /// </summary>
        public bool CompareTo(ModuleIdentity m)
        {
            if (m.Comment != Comment)
            {
                return false;
            }

            // Path lists are compared only when at least one side has paths; two empty lists pass
            // straight on.
            if (m.Paths.ModulePaths.Count > 0 || Paths.ModulePaths.Count > 0)
            {
                if (m.Paths.ModulePaths.Count != Paths.ModulePaths.Count ||
                    (m.Paths.ModulePaths.Count == 0 && Paths.ModulePaths.Count > 0) ||
                    (m.Paths.ModulePaths.Count > 0 && Paths.ModulePaths.Count == 0))
                {
                    return false;
                }

                // Works on a copy of this instance's list so matched entries can be removed
                // without touching Paths.
                var mPaths = new List<ModulePath>();
                foreach (ModulePath p in Paths.ModulePaths)
                {
                    mPaths.Add(p);
                }

                // Matches names as a multiset: each path in m consumes one entry with the same
                // name. For example, this [a, a, b] against m [a, b, b] has equal counts, but the
                // second b finds nothing left and returns false.
                foreach (ModulePath mp in m.Paths.ModulePaths)
                {
                    int ind = -1;
                    // The loop keeps the last index whose name matches, so with duplicates the
                    // later entry is removed first; names are compared with case-sensitive string
                    // equality.
                    for (int i = 0; i < mPaths.Count; i++)
                    {
                        if (mPaths[i].Name == mp.Name)
                        {
                            ind = i;
                        }
                    }

                    if (ind > -1)
                    {
                        mPaths.RemoveAt(ind);
                    }
                    else
                    {
                        return false;
                    }
                }

                if (mPaths.Any())
                {
                    return false;
                }
            }

            // Version attributes must agree in number even though only five named ones are
            // compared by value below.
            if (m.VerInfo.Attributes.Count != VerInfo.Attributes.Count)
            {
                return false;
            }

            if (m.VerInfo.Attributes.Count != 0)
            {
                // Each of the five named attributes is checked the same way: compared only when
                // both sides carry it, so one present on a single side does not make the
                // identities differ, and only the first attribute with that name on each side is
                // used.
                if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName") != null)
                {
                    if (VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName") != null)
                    {
                        // For example, m with CompanyName set to one value and this instance with
                        // another returns false here; equal values fall through to the next
                        // attribute.
                        if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName") == null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName") != null ||
                            m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName") != null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName") == null ||
                            (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName").Value != VerInfo.Attributes.FirstOrDefault(a => a.Name == "CompanyName").Value))
                        {
                            return false;
                        }
                    }
                }

                if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription") != null)
                {
                    if (VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription") != null)
                    {
                        if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription") == null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription") != null ||
                            m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription") != null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription") == null ||
                            (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription").Value != VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileDescription").Value))
                        {
                            return false;
                        }
                    }
                }

                if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName") != null)
                {
                    if (VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName") != null)
                    {
                        if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName") == null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName") != null ||
                            m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName") != null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName") == null ||
                            (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName").Value != VerInfo.Attributes.FirstOrDefault(a => a.Name == "InternalName").Value))
                        {
                            return false;
                        }
                    }
                }

                if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright") != null)
                {
                    if (VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright") != null)
                    {
                        if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright") == null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright") != null ||
                            m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright") != null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright") == null ||
                            (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright").Value != VerInfo.Attributes.FirstOrDefault(a => a.Name == "LegalCopyright").Value))
                        {
                            return false;
                        }
                    }
                }

                if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion") != null)
                {
                    if (VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion") != null)
                    {
                        if (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion") == null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion") != null ||
                            m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion") != null && VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion") == null ||
                            (m.VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion").Value != VerInfo.Attributes.FirstOrDefault(a => a.Name == "FileVersion").Value))
                        {
                            return false;
                        }
                    }
                }
            }

            // These scalar checks run only after paths and version attributes have matched; the
            // first difference returns false.
            if (m.SetWatchingPid != SetWatchingPid)
            {
                return false;
            }

            if (m.SaveHistory != SaveHistory)
            {
                return false;
            }

            if (m.Account != Account)
            {
                return false;
            }

            // Access is compared only by its Default value; equal values give true.
            return m.Access.Default != Access.Default ? false : true;
        }
    }
}
