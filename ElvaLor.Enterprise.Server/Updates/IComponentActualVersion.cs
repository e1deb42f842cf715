/*
 * Resolves the actual version string of a named update component.
 */
using ElvaLor.Enterprise.Framework.Updates;

namespace ElvaLor.Enterprise.Server.Updates
{
    public interface IComponentActualVersion
    {
        string GetActualVersion(UpdateComponentName name);
    }
}
