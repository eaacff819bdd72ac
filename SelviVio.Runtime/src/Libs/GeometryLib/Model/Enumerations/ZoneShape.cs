/*
 * Zone geometry is either a sphere (0, the default) or a box.
 */
namespace SelviVio.Runtime.Libs.GeometryLib.Model.Enumerations {

    public enum ZoneShape {
        Sphere, Box
    }
}
