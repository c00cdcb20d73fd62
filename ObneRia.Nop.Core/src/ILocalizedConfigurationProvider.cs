/*
 * Contract for loading and saving a settings object keyed by language id.
 */
namespace ObneRia.Nop.Core
{
    public interface ILocalizedConfigurationProvider<TSettings>
    {
        TSettings GetSettings(int languageId);

        void SaveSettings(TSettings settings, int languageId);
    }
}
