// Stands in for I2 Localization's I2.Loc.ILocalizationParamsManager: supplies {[PARAM]} values.
namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }
}
