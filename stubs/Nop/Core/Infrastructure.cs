// Stand-in for the host platform: the engine that resolves services, and the file provider.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Nop.Core.Infrastructure
{
    public interface IEngine
    {
        T Resolve<T>(IServiceScope scope = null) where T : class;
        object Resolve(Type type, IServiceScope scope = null);
        object ResolveUnregistered(Type type);
    }

    /// <summary>Resolves from the current request's scope, else from the root provider.</summary>
    public class NopEngine : IEngine
    {
        public IServiceProvider ServiceProvider { get; set; }

        private IServiceProvider GetServiceProvider(IServiceScope scope)
        {
            if (scope != null)
                return scope.ServiceProvider;
            var accessor = ServiceProvider?.GetService<IHttpContextAccessor>();
            return accessor?.HttpContext?.RequestServices ?? ServiceProvider;
        }

        public T Resolve<T>(IServiceScope scope = null) where T : class => (T)Resolve(typeof(T), scope);

        public object Resolve(Type type, IServiceScope scope = null) => GetServiceProvider(scope)?.GetService(type);

        public object ResolveUnregistered(Type type) => ActivatorUtilities.CreateInstance(GetServiceProvider(null), type);
    }

    public static class EngineContext
    {
        private static IEngine _engine;

        public static IEngine Current => _engine ??= new NopEngine();

        public static void Replace(IEngine engine) => _engine = engine;
    }

    public interface INopFileProvider
    {
        string MapPath(string path);
        string Combine(params string[] paths);
        bool FileExists(string filePath);
        bool DirectoryExists(string path);
        void CreateDirectory(string path);
        string ReadAllText(string path, System.Text.Encoding encoding);
        void WriteAllText(string path, string contents, System.Text.Encoding encoding);
        string[] GetFiles(string directoryPath, string searchPattern = "", bool topDirectoryOnly = true);
        string GetFileName(string path);
        string GetDirectoryName(string path);
        string WebRootPath { get; }
    }

    public class NopFileProvider : INopFileProvider
    {
        private readonly string _contentRoot;

        public NopFileProvider(string contentRoot, string webRoot = null)
        {
            _contentRoot = contentRoot;
            WebRootPath = webRoot ?? Path.Combine(contentRoot, "wwwroot");
        }

        public string WebRootPath { get; }

        public string MapPath(string path)
        {
            path = (path ?? string.Empty).Replace("~/", string.Empty).TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(_contentRoot, path);
        }

        public string Combine(params string[] paths) => Path.Combine(paths);
        public bool FileExists(string filePath) => File.Exists(filePath);
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public string ReadAllText(string path, System.Text.Encoding encoding) => File.ReadAllText(path, encoding);
        public void WriteAllText(string path, string contents, System.Text.Encoding encoding) => File.WriteAllText(path, contents, encoding);
        public string GetFileName(string path) => Path.GetFileName(path);
        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        /// <summary>
        /// A directory that does not exist gives an empty array in this stub, while
        /// Directory.GetFiles itself throws DirectoryNotFoundException for such a path.
        /// </summary>
        public string[] GetFiles(string directoryPath, string searchPattern = "", bool topDirectoryOnly = true) =>
            Directory.Exists(directoryPath)
                ? Directory.GetFiles(directoryPath, string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern,
                    topDirectoryOnly ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories)
                : Array.Empty<string>();
    }
}
