/*
 * Exposes HTTP endpoints under api/certificates that manage client and CA certificates. Client
 * endpoints look up an agent by GUID through Context and report, issue or confirm certificate
 * refreshes. The bulk endpoint flags many clients for refresh after an access check. CA endpoints
 * read, list, generate and select the current CA and the CA New through CertificatesManager. Each
 * reply is built by the base class GenerateAResponse overloads: a bare status code with an
 * optional reason phrase, or a serialized body. Each state change is also recorded through
 * secAccumulator, using the request data from GetSecAccumData.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using ElvaLor.Enterprise.Cryptography.Certificate;
using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Entities.DTO;
using ElvaLor.Enterprise.Framework;
using ElvaLor.Enterprise.Server.Certificates;
using ElvaLor.Enterprise.Server.Properties;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    
    /// <summary>
    /// This controller is used to manage client/ca certificates
    /// </summary>
    /// <seealso cref="ElvaLor.Enterprise.Server.WebApi.Controllers.BaseController" />
    [Route("api/certificates")]
    public class CertificatesController : BaseController
    {
        /// <summary>
        /// The security events accumulator is handed to the base class, which also creates Context,
        /// but only when the configuration is complete.
        /// </summary>
        public CertificatesController(
            SecurityEventsLog.ISecurityEventsAccumulator secAccumulator) :
            base(secAccumulator)
        {
        }

        /// <summary>
        /// Determines whether [is certificate need to refresh] [the specified unique identifier].
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        /// <returns>IActionResult.</returns>
        [HttpGet("{Guid}")]
        [CustomAuthorize(permissions: RolePermissions.ViewAgent)]
        public IActionResult IsCertificateNeedToRefresh(Guid guid)
        {
            Logger.Trace("Check certificate need update");
            //Find client
            var client = Context.FindClient(guid);
            // The reply is the flag as a 200 body; a missing flag counts as false.
            if (client != null)
            {
                return GenerateAResponse(
                    client.ClientInfo.NeedCertRefresh.GetValueOrDefault());
            }
            //Something went wrong.
            return GenerateAResponse(
                StatusCodes.Status404NotFound,
                "AGENT_NOT_FOUND");
        }

        /// <summary>
        /// Gets the new client certificate.
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        /// <returns>IActionResult.</returns>
        [HttpGet("generate/{Guid}")]
        [CustomAuthorize(permissions: RolePermissions.ViewAgent)]
        public IActionResult GetNewClientCertificate(Guid guid)
        {
            Logger.Trace("Generate new client certificate");
            //Find client
            var client = Context.FindClient(guid);
            // The generated certificate is returned as a 200 body; no database state is changed
            // here.
            if (client != null)
            {
                //returns PKCS12 client certificate
                return GenerateAResponse(
                    CertificatesManager.GenerateClientCertificate(guid));
            }
            //Client was not found...
            return GenerateAResponse(
                StatusCodes.Status404NotFound,
                "AGENT_NOT_FOUND");
        }
        /// <summary>
        /// Gets the ca certificate.
        /// </summary>
        /// <param name="currentCaCertificate">True for current CA, false - for new CA</param>
        /// <returns>IActionResult.</returns>
        private IActionResult GetCaCertificate(bool currentCaCertificate)
        {
            // The flag picks the store entry: true reads the current CA, false reads the CA New. A
            // null result means that entry is absent.
            var certInfo = CertificatesManager.GetCaAsCertInfo(currentCaCertificate);

            if (certInfo != null)
            {
                return GenerateAResponse(certInfo);
            }
            return GenerateAResponse(StatusCodes.Status404NotFound, "CERTIFICATE NOT FOUND");
        }

        /// <summary>
        /// Reads only the current CA; a 404 means none is set.
        /// </summary>
        [HttpGet("ca")]
        [CustomAuthorize(permissions: RolePermissions.ModifyCertificates)]
        public IActionResult GetCaCertificate()
        {
            Logger.Trace("Return CA certificate");
            return GetCaCertificate(true);
        }

        /// <summary>
        /// Same as the route above, but for the CA New slot.
        /// </summary>
        [HttpGet("canew")]
        [CustomAuthorize(permissions: RolePermissions.ModifyCertificates)]
        public IActionResult GetCaNewCertificate()
        {
            Logger.Trace("Return CANew certificate");
            return GetCaCertificate(false);
        }

        /// <summary>
        /// Certificate update status has been received.
        /// </summary>
        /// <param name="guid">The unique identifier.</param>
        /// <param name="certupdstatus">if set to <c>true</c> [certupdstatus].</param>
        /// <returns>IActionResult.</returns>
        [HttpPut("{Guid}/{certupdstatus}")]
        [CustomAuthorize(permissions: RolePermissions.ViewAgent)]
        public IActionResult UpdateCertificateStatus(Guid guid, bool certupdstatus)
        {
            Logger.Trace("Change need cert update agent property");
            var client = Context.FindClient(guid);
            if (client == null)//Something went wrong.
            {
                return GenerateAResponse(
                    StatusCodes.Status404NotFound,
                    "AGENT_NOT_FOUND");
            }

            // The flag is cleared only when it is set and the agent reports success. A flag that
            // is set with certupdstatus false, or a flag already false, changes nothing and logs
            // no event. Either way the reply is 200.
            if (client.ClientInfo.NeedCertRefresh.GetValueOrDefault())
            {
                if (certupdstatus)
                {
                    client.ClientInfo.NeedCertRefresh = false;
                    // The save comes before the event is logged, so a logged confirmation matches
                    // a stored change.
                    Context.SaveChanges();
                    secAccumulator.LogEvent(new SecurityEvent
                    {
                        OrganizationUnitId = client.OrganizationUnit.ID,
                        Action = SecurityEventAction.CertStatusConfirmed,
                        ClientName = client.Name
                    }, GetSecAccumData());
                }
            }

            return GenerateAResponse();            // return ok
        }

        /// <summary>
        /// Marks the certificates of the selected clients for refresh.
        /// </summary>
        /// <param name="idList">Client identifiers</param>
        [HttpPut("")]
        [CustomAuthorize(permissions: RolePermissions.ModifyAgent)]
        public IActionResult ChangeCertificatesStatus([FromBody] Int32[] idList)
        {
            Logger.Trace("Clients count = {0}", idList.Length);

            // An empty list is answered with the same 404 used for an unknown agent.
            if (idList.Count() == 0)
                return GenerateAResponse(StatusCodes.Status404NotFound, "AGENT_NOT_FOUND");

            var cHelper = new CascadeAccessHelper(this.Context);
            // An unboxing cast: the request items must already hold an Int32 under this key, or
            // the cast throws.
            Int32 orgUnitId = (Int32)this.HttpContext.Items[Resources.OrgUnitId];
            // IDs that match no client, or match a client whose IsUsed is false, are skipped
            // without comment. The Include calls load ClientInfo and OrganizationUnit, which the
            // loop reads.
            var clients = Context.Clients
                .Where(p => idList.Contains(p.ID) && p.IsUsed)
                .Include(p => p.ClientInfo)
                .Include(p => p.OrganizationUnit);

            foreach (Client c in clients)
            {
                // A client this organisation unit may not modify is logged and skipped. The reply
                // is still 200 even when every client is skipped.
                if (!cHelper.CheckClientAccess(orgUnitId, c).CanModify)
                {
                    Logger.Error("Client with name {0} cannot be modified by this user", c.Name);
                    continue;
                }

                c.ClientInfo.NeedCertRefresh = true;
                secAccumulator.LogEvent(new SecurityEvent
                {
                    OrganizationUnitId = c.OrganizationUnit.ID,
                    Action = SecurityEventAction.CertChanged,
                    ClientName = c.Name
                }, GetSecAccumData()); 
            }
            // A single SaveChanges stores all the flags set in the loop. Events are logged per
            // client before this save runs.
            Context.SaveChanges();

            return GenerateAResponse();
        }

        /// <summary>
        /// Returns the ca list.
        /// </summary>
        /// <returns>IActionResult.</returns>
        [HttpGet("calist")]
        [CustomAuthorize(permissions: RolePermissions.ViewAgent)]
        public IActionResult GetCaList()
        {
            Logger.Trace("Return full CA list");

            X509Certificate2 caCertificate = CertificatesManager.GetCaCertificate(true);
            if (caCertificate == null)
            {
                Logger.Error("CA certificate not found");
                return GenerateAResponse(StatusCodes.Status404NotFound, "CERTIFICATE NOT FOUND");
            }
            // The list is only offered when the current CA is a root (self-issued) certificate.
            // Otherwise the reply is 406 with no reason phrase.
            if (!caCertificate.IsSelfIssued())
            {
                Logger.Error("CA certificate is not Root CA");
                return GenerateAResponse(StatusCodes.Status406NotAcceptable, null);
            }
            // Candidates come from the machine's trusted Root store, opened read-only.
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            DateTime dateTimeNow = DateTime.Now;
            // A certificate is kept only if it has a private key, is valid now, is self-issued and
            // has an exportable key. The validity check is NotBefore <= now < NotAfter, in local
            // time. ToList runs the query before the store is closed below, so the enumeration
            // never touches a closed store.
            var ret = store.Certificates.Cast<X509Certificate2>().Where(
                c => c.HasPrivateKey
                    && c.NotBefore <= dateTimeNow
                    && dateTimeNow < c.NotAfter
                    && c.IsSelfIssued()
                    && c.IsKeyExportable()
                ).Select(
                c => new CertInfoDTO(
                    c,
                    caCertificate.Thumbprint,
                    CertificatesManager.GetCaCertificateName(false)
                    )).ToList();
            store.Close();
            return GenerateAResponse(ret);
        }

        /// <summary>
        /// Returns true only when the current CA is not VALID and there is no usable replacement.
        /// For example, an expired CA with a VALID CA New gives false. The same expired CA with no
        /// CA New gives true.
        /// </summary>
        [HttpGet("IsCaChangeRequired")]
        [CustomAuthorize(permissions: RolePermissions.ViewAgent)]
        public IActionResult IsCaChangeRequired()
        {
            var caNew = CertificatesManager.GetCaCertificate(false);
            var isCaChangeRequired = CertInfoDTO.GetCaStatus(CertificatesManager.GetCaCertificate(true)) !=
                                         CertInfoDTO.CaStatusType.VALID &&
                                     (caNew == null || CertInfoDTO.GetCaStatus(caNew) != CertInfoDTO.CaStatusType.VALID);
            return GenerateAResponse(isCaChangeRequired);
        }
        /// <summary>
        /// Generates the and set new ca.
        /// </summary>
        /// <returns>IActionResult.</returns>
        [HttpPost("gennewca")]
        [CustomAuthorize(permissions: RolePermissions.ModifyAgent)]
        public IActionResult GenerateAndSetNewCa()
        {
            Logger.Trace("Request to generate a new CA");
            // Collects the CertificateIssuedBy flag of each used client that has one. This tells
            // which CA signed the live client certificates.
            var clientCaList = Context.ClientInfoes
                .Where(ci => ci.Client.IsUsed
                    && ci.CertificateIssuedBy != null)
                .Select(ci => (Boolean)ci.CertificateIssuedBy).ToList();
            // When a CA New exists and clients hold certificates under both flag values, neither
            // CA can be dropped, so the request ends with 409.
            if (CertificatesManager.CheckCaCertificateExist(false))
            {
                if (clientCaList.Any(ci => ci))
                {
                    if (clientCaList.Any(ci => !ci))
                    {
                        return GenerateAResponse(StatusCodes.Status409Conflict, "Client's certificates issued by both CA and CANew");
                    }
                }
            }
            // All on an empty list is true, so with no issued certificates this branch clears the
            // CA New. When the flags are mixed, neither branch runs.
            if (clientCaList.All(ci => ci))
            {
                CertificatesManager.ClearCaNew();
            }
            else if (clientCaList.All(ci => !ci))
            {
                // When every flag is false, ReplaceCaWithCaNew is called instead.
                CertificatesManager.ReplaceCaWithCaNew(false);
            }
            // Re-checks after the calls above: if a CA New is still present, a fresh one is not
            // generated over it.
            if (CertificatesManager.CheckCaCertificateExist(false))
            {
                return GenerateAResponse(StatusCodes.Status409Conflict, "Client's certificates issued by both CA and CANew");
            }
            // Two events are logged because the new certificate is both generated and installed as
            // CA New.
            var caNewThumbprint = CertificatesManager.GenerateCaNewCertificate();
            secAccumulator.LogEvent(new SecurityEvent
            {
                Action = SecurityEventAction.GenerateCanew
            },
            GetSecAccumData());             
            secAccumulator.LogEvent(new SecurityEvent
            {
                Action = SecurityEventAction.SetCanew
            },
            GetSecAccumData()); 
            // 202 with the new thumbprint as the body; the empty description leaves the reason
            // phrase unset.
            return GenerateAResponse(
                StatusCodes.Status202Accepted,
                String.Empty,
                caNewThumbprint);
        }

        /// <summary>
        /// Sets the cas.
        /// </summary>
        /// <param name="caThumbprint">The cathumbprint.</param>
        /// <param name="caNewThumbprint">The canewthumbprint.</param>
        /// <returns>IActionResult.</returns>
        [HttpPut("selectca/{caThumbprint}/{caNewThumbprint?}")]
        [CustomAuthorize(permissions: RolePermissions.ModifyAgent)]
        public IActionResult SelectCas(String caThumbprint, String caNewThumbprint = null)
        {
            Logger.Trace("Request to select CA and CA New");
            // When both thumbprints already hold their slots, nothing changes and 200 is returned.
            if (CertificatesManager.IsItCa(caThumbprint, true) &&
                CertificatesManager.IsItCa(caNewThumbprint, false))
            {
                return GenerateAResponse();
            }
            if (!CertificatesManager.IsItCa(caThumbprint, true))
            {
                // The CA slot is only replaced while no client certificate issued by the current
                // CA exists.
                if (CertificatesManager.IsCaClientExist(true))
                {
                    Logger.Trace("Can not set certificate as CA. There are client's certificates issued by CA exist");
                    return GenerateAResponse(StatusCodes.Status409Conflict, "There are client's certificates issued by CA exist");
                }
                var caCert = CertificatesManager.GetCaCertificate(caThumbprint);
                if (caCert == null)
                {
                    Logger.Trace("The certificate requested for install as CA was not found");
                    return GenerateAResponse(StatusCodes.Status404NotFound, "CERTIFICATE NOT FOUND");
                }
                // A false result is reported with the same 409 message as the existence check
                // above.
                if (!CertificatesManager.SetCaCertificateAsNew(caCert, true))
                {
                    Logger.Trace("Can not set certificate as CA. There are client's certificates issued by CA exist");
                    return GenerateAResponse(StatusCodes.Status409Conflict, "There are client's certificates issued by CA exist");
                }
                secAccumulator.LogEvent(new SecurityEvent
                    {
                        Action = SecurityEventAction.SetCa
                    },
                    GetSecAccumData()); 
            }
            // This step runs after any CA change, and nothing here undoes that CA change if this
            // step returns 404 or 409.
            if (!CertificatesManager.IsItCa(caNewThumbprint, false))
            {
                if (CertificatesManager.IsCaClientExist(false))
                {
                    Logger.Trace("Can not set certificate as CA New. There are client's certificates issued by CA New exist");
                    return GenerateAResponse(StatusCodes.Status409Conflict, "There are client's certificates issued by CA New exist");
                }
                // A null CA New thumbprint means the CA New slot is cleared instead of set.
                if (caNewThumbprint != null)
                {
                    var caNewCert = CertificatesManager.GetCaCertificate(caNewThumbprint);
                    if (caNewCert == null)
                    {
                        Logger.Trace("The certificate requested for install as CA New was not found");
                        return GenerateAResponse(StatusCodes.Status404NotFound, "CERTIFICATE NOT FOUND");
                    }
                    if (!CertificatesManager.SetCaCertificateAsNew(caNewCert, false))
                    {
                        Logger.Trace("Can not set certificate as CA New. There are client's certificates issued by CA New exist");
                        return GenerateAResponse(StatusCodes.Status409Conflict, "There are client's certificates issued by CA New exist");
                    }
                }
                else if (!CertificatesManager.ClearCaNew())
                {
                    Logger.Trace("Can not set certificate as CA New. There are client's certificates issued by CA New exist");
                    return GenerateAResponse(StatusCodes.Status409Conflict, "There are client's certificates issued by CA New exist");
                }
                // The SetCanew event is logged both when a certificate is set and when the slot is
                // cleared.
                secAccumulator.LogEvent(new SecurityEvent
                    {
                        Action = SecurityEventAction.SetCanew
                    },
                    GetSecAccumData());
            }
            return GenerateAResponse();
        }
    }
}
