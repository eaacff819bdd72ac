/*
 * Poll question layout: vertical is 0, horizontal is 1.
 */
namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Enumerations
{
    public enum QuestionStyle
    {
        VerticalLayout,
        HorizontalLayout
    }
}
