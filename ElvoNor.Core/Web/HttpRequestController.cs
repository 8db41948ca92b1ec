/*
 * Bundles the five web services, each bound at construction to its own base address, and hands
 * them out as IWebService. Callers pick the host by property and pass only relative paths. Because
 * the properties are typed as the interface, calls reach each service's own implementation, which
 * here is WebServiceBase's.
 */
using ElvoNor.Core.Web.Services;

namespace ElvoNor.Core.Web
{
    public class HttpRequestController
    {
        private readonly IWebService _rennerelZentalioService;
        private readonly IWebService _rennerelMarketWebService;
        private readonly IWebService _microsoftWebService;
        private readonly IWebService _zentalioCDNWebService;
        private readonly IWebService _zentalioBetaCDNWebService;

        /// <summary>
        /// Takes the concrete service types, so whoever builds this controller must be able to
        /// supply each one separately.
        /// </summary>
        public HttpRequestController(RennerelZentalioWebService rennerelZentalioWebService, 
            RennerelMarketWebService rennerelMarketWebService,
            MicrosoftWebService microsoftWebService,
            ZentalioCDNWebService zentalioCDNWebService,
            ZentalioBetaCDNWebService zentalioBetaCDNWebService)
        {
            _rennerelZentalioService = rennerelZentalioWebService;
            _rennerelMarketWebService = rennerelMarketWebService;
            _microsoftWebService = microsoftWebService;
            _zentalioCDNWebService = zentalioCDNWebService;
            _zentalioBetaCDNWebService = zentalioBetaCDNWebService;
        }

        public IWebService RennerelZentalioService => _rennerelZentalioService;
        public IWebService RennerelMarketWebService => _rennerelMarketWebService;
        public IWebService MicrosoftWebService => _microsoftWebService;
        public IWebService ZentalioCDNWebService => _zentalioCDNWebService;
        public IWebService ZentalioBetaCDNWebService => _zentalioBetaCDNWebService;
    }
}
