/*
 * Wraps an organization unit and a LogEntities context to query records attached to the unit and
 * to walk its chain of parents. The constructor reloads the unit with its parent, and every query
 * matches on that unit's ID. The context passed in must therefore stay usable for the wrapper's
 * whole lifetime.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Entities.Domain;


namespace ElvaLor.Enterprise.Entities
{
    public class OrgUnitWrapper
    {
        OrganizationUnit Unit
        {
            get { return m_unit; }
        }


        public OrgUnitWrapper(OrganizationUnit unit, LogEntities context)
        {
            m_context = context;
            // When the unit isn't in the database, the caller's instance is kept. Queries still
            // run by its ID, and GetParent uses its own parent reference.
            m_unit = context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).SingleOrDefault(u => unit.ID == u.ID);
            if (m_unit == null)
            {
                m_unit = unit;
            }
        }

        public List<Account> GetAccounts()
        {
            // Removed accounts are left out. The other lists return every row linked to the unit.
            return m_context.Accounts.Include(p => p.OrganizationUnit).Where(Account.IsNotRemoved).Where(u => u.OrganizationUnit.ID == m_unit.ID).ToList();
        }

        public List<Notification> GetNotifications()
        {
            return m_context.Notifications.Include(p => p.OrganizationUnit).Where(u => u.OrganizationUnit.ID == m_unit.ID).ToList();
        }

        public List<ClientTask> GetTasks()
        {
            return m_context.Tasks.Include(p => p.OrganizationUnit).Where(u => u.OrganizationUnit.ID == m_unit.ID).ToList();
        }

        public List<SecurityEvent> GetSecurityEvents()
        {
            return m_context.SecurityEvents.Include(p => p.OrganizationUnit).Where(u => u.OrganizationUnit.ID == m_unit.ID).ToList();
        }

        public List<Contact> GetContacts()
        {
            return m_context.Contacts.Include(p => p.OrganizationUnit).Where(u => u.OrganizationUnit.ID == m_unit.ID).ToList();
        }

        public List<OrganizationUnit> GetChildren()
        {
            // Only direct children, matched on their parent's ID.
            return m_context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).Where(u => u.ParentOrganizationUnit.ID == m_unit.ID).ToList();
        }

        public OrganizationUnit GetParent()
        {
            try
            {
                // Any failure, such as a unit with no parent, gives null instead of an exception.
                return m_context.OrganizationUnits.Include(p => p.ParentOrganizationUnit).Single(u => u.ID == m_unit.ParentOrganizationUnit.ID);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public bool IsInParentChain(OrganizationUnit parent)
        {
            var myParent = GetParent();
            if (myParent == null)
            {
                return false;
            }
            if (parent.ID == myParent.ID)
            {
                return true;
            }
            // Each step up builds a new wrapper and runs one more query. Only ancestors are
            // compared, never the unit itself, and reaching the root gives false.
            return new OrgUnitWrapper(myParent, m_context).IsInParentChain(parent);
        }

        private LogEntities m_context = null;
        private OrganizationUnit m_unit = null;
    }
}
