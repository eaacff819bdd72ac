/*
 * Each value is its interval count, so (int)RequestInterval.Every5Th yields 5.
 */
namespace SelviVio.Runtime.Core.Systems.Communication.Model.Enumerations {

    public enum RequestInterval {
        Every = 1,
        Every5Th = 5,
        Every11Th = 11,
        Every19Th = 19
    }
}
