/*
 * Joins nopCommerce's startup sequence at order 2001, but both hooks are empty, so it adds no
 * services and no middleware.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nop.Core.Infrastructure;

namespace ObneRia.Nop.Plugins.RichBlog.Infrastructure
{
    public class NopStartup : INopStartup
    {
        public int Order => 2001;

        public void Configure(IApplicationBuilder application)
        {
        }

        public void ConfigureServices(IServiceCollection services, IConfiguration configuration)
        {
        }
    }
}
