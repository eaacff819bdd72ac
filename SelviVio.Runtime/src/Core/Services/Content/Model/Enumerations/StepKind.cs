/*
 * Three step kinds valued 0, 1 and 2 in declaration order.
 */
namespace SelviVio.Runtime.Core.Services.Content.Model.Enumerations {

    public enum StepKind {
        ContentObject,
        DownloadLabels,
        Scene,
    }
}
