namespace ObneRia.Nop.Plugins.JCarousel.Infrastructure
{
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;

    using global::Nop.Core.Infrastructure;

    /// <summary>
    /// Both methods are empty, so this startup adds no middleware and no services.
    /// </summary>
    public class NopStartup : INopStartup
    {
        /// <summary>
        /// Gets order of this startup configuration implementation
        /// </summary>
        public int Order
        {
            // nopCommerce runs startups in ascending Order, so this one runs after those with
            // lower values.
            get { return 2001; }
        }

        //method for configuring the request pipeline
        public void Configure(IApplicationBuilder application)
        {
        }

        /// <summary>
        /// Add and configure any of the middleware
        /// </summary>
        /// <param name="services">Collection of service descriptors</param>
        /// <param name="configuration">Configuration of the application</param>
        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
        }
    }
}
