using AutoMapper;

namespace ObneRia.Nop.Framework.AutoMapper
{
    /// <summary>
    /// The maps the plugins' registrars create, and mapping through them.
    /// </summary>
    public static class AutoMapperConfigurationnorveRia
    {
        private static IMapper _mapper;

        public static MapperConfigurationExpression MapperConfigurationExpression { get; private set; } = new MapperConfigurationExpression();

        private static IMapper Mapper => _mapper ??= new MapperConfiguration(MapperConfigurationExpression).CreateMapper();

        /// <summary>
        /// Starts the maps over, as the host does when it starts.
        /// </summary>
        internal static void Reset()
        {
            MapperConfigurationExpression = new MapperConfigurationExpression();
            _mapper = null;
        }

        public static TDestination MapTo<TSource, TDestination>(this TSource source)
        {
            return Mapper.Map<TSource, TDestination>(source);
        }

        public static TDestination MapTo<TSource, TDestination>(this TSource source, TDestination destination)
        {
            return Mapper.Map(source, destination);
        }
    }
}
