/*
 * Connects each poll event of PollsModule to the Show method of its popup, only while this HUD is
 * enabled. The diagram, final and table events reach separate QuestionsSubview instances. Events
 * raised while the HUD is disabled reach no popup, though PollsModule keeps any team data it
 * stored.
 */
using SelviVio.Runtime.Core.Subviews;
using UnityEngine;

namespace SelviVio.Runtime.Activities.Modules.Polls.Subviews
{
    public class QuestionsHudSubview : BaseHudSubview
    {
        [SerializeField] private QuestionsSubview _diagramSubview=null;
        [SerializeField] private FigureColorPollSubview _figureColorSubview=null;
        [SerializeField] private QuestionsSubview _finalSubview=null;
        [SerializeField] private MatrixPollSubview _matrixSubview=null;
        [SerializeField] private PicturesPollSubview _picturesSubview=null;
        [SerializeField] private QuestionsSubview _tableSubview=null;
        [SerializeField] private ThemePopupSubview _themeSubview=null;

        protected override void OnEnable()
        {
            base.OnEnable();
            PollsModule.OnStartDiagram += _diagramSubview.Show;
            PollsModule.OnStartFigureColor += _figureColorSubview.Show;
            PollsModule.OnStartFinal += _finalSubview.Show;
            PollsModule.OnStartMatrix += _matrixSubview.Show;
            PollsModule.OnStartPictures += _picturesSubview.Show;
            PollsModule.OnStartTable += _tableSubview.Show;
            PollsModule.OnStartTheme += _themeSubview.Show;
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            // Each removal mirrors an addition in OnEnable. A method group on the same instance
            // compares equal, so the removal detaches the handler added there.
            PollsModule.OnStartDiagram -= _diagramSubview.Show;
            PollsModule.OnStartFigureColor -= _figureColorSubview.Show;
            PollsModule.OnStartFinal -= _finalSubview.Show;
            PollsModule.OnStartMatrix -= _matrixSubview.Show;
            PollsModule.OnStartPictures -= _picturesSubview.Show;
            PollsModule.OnStartTable -= _tableSubview.Show;
            PollsModule.OnStartTheme -= _themeSubview.Show;
        }
    }
}
