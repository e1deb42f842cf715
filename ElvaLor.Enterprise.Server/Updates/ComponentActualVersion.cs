using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Framework.Server;
using ElvaLor.Enterprise.Framework.Updates;
using ElvaLor.Enterprise.Server.Properties;

namespace ElvaLor.Enterprise.Server.Updates
{
    public class ComponentActualVersion : IComponentActualVersion
    {
        public string GetActualVersion(UpdateComponentName name)
        {
            switch (name)
            {
                case UpdateComponentName.Server:
                    return ConfigurationHelper.ProductVersion.ToString();
                case UpdateComponentName.UtilServer:
                    var comp = Configuration.Current.UpdatesConfig.Components
                        .SingleOrDefault(p => p.Name == name);
                    if (comp == null)
                        return Resources.NoVersionInfo;
                    var srvXml =
                        Path.Combine(ConfigurationHelper.GenerateFilePathInAppData(comp.DestinationDir),
                            Resources.BitVersionFile);
                    if (!File.Exists(srvXml))
                        return Resources.NoVersionInfo;
                    var srvInfo = XDocument.Load(srvXml).Element("info");
                    if (srvInfo == null)
                        return Resources.NoVersionInfo;
                    var srvAll = srvInfo.Element("all");
                    if (srvAll == null)
                        return Resources.NoVersionInfo;
                    var srvId = srvAll.Element("id");
                    if (srvId == null)
                        return Resources.NoVersionInfo;
                    var srvVal = srvId.Attribute("value");
                    return srvVal != null ? srvVal.Value : Resources.NoVersionInfo;
                case UpdateComponentName.UtilWww:
                    var compWww = Configuration.Current.UpdatesConfig.Components
                        .SingleOrDefault(p => p.Name == name);
                    if (compWww == null)
                        return Resources.NoVersionInfo;
                    var chIni =
                        Path.Combine(ConfigurationHelper.GenerateFilePathInAppData(compWww.DestinationDir),
                            Resources.CommTouchhitIni);
                    if (!File.Exists(chIni))
                        return Resources.NoVersionInfo;
                    var chIntLine = File.ReadAllLines(chIni);
                    if (chIntLine.Count() < 2)
                        return Resources.NoVersionInfo;
                    var verLine = chIntLine[1];
                    var splitted = verLine.Split('=');
                    return splitted.Count() != 2 ? Resources.NoVersionInfo : splitted[1];
                case UpdateComponentName.AntiSpam:
                case UpdateComponentName.BaseFull:
                case UpdateComponentName.BaseDelta:
                    return Resources.NoVersionInfo;
                default:
                    return Resources.NoVersionInfo;
            }
        }
    }
}
