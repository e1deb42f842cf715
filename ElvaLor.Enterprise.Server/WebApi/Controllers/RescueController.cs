/*
 * Answers a GET on api/rescue by passing a message string and the Components of the injected
 * configuration's RescueConfig to GenerateAResponse.
 */
using Microsoft.AspNetCore.Mvc;

using ElvaLor.Enterprise.Entities;
using ElvaLor.Enterprise.Server.WebApi.ExtensionPoints;
using ElvaLor.Enterprise.Framework.Server;

namespace ElvaLor.Enterprise.Server.WebApi.Controllers
{
    [Route("api/rescue")]
    public class RescueController : BaseController
    {
        private readonly Framework.Server.Configuration _config;

        public RescueController(Framework.Server.Configuration config)
        {
            _config = config;
        }

        [HttpGet("")]
        public IActionResult GetConnectionSettings()
        {
            return GenerateAResponse("Send rescue server info", _config.RescueConfig.Components);
        }
    }
}
