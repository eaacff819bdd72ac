/*
 * Six poll answer kinds valued 0 to 5, mixing buttons, input, and single or multiple toggles.
 */
namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations
{
    public enum AnswerKind
    {
        Button,
        Input,
        ToggleOne,
        ToggleOneAndInput,
        TogglesMany,
        TogglesManyAndInput
    }
}
