/*
 * Static relay between poll triggers and whatever listens on its events. Individual polls are
 * raised at once. A diagram or table poll flagged for a team is instead held in a static field
 * until the matching StartTeam call replays it. Figure-colour data is always held and only raised
 * that way. Each held value is replaced by the next one of its kind and is kept after replay, so a
 * later StartTeam call raises the same poll again.
 */
using System;
using SelviVio.Runtime.Activities.Modules.Polls.Model.Data.Common;

namespace SelviVio.Runtime.Activities.Modules.Polls
{
    public class PollsModule : BaseActivitiesModule<PollsModule>
    {
        /// <summary>
        /// Every event starts with an empty handler, so raising it with no subscribers does
        /// nothing.
        /// </summary>
        public static event Action<PicturesPollData> OnStartPictures = _ => { };
        public static event Action<MatrixQuestionsData> OnStartMatrix = _ => { };
        public static event Action<QuestionsData> OnStartDiagram = _ => { };
        public static event Action<QuestionsData> OnStartFinal = _ => { };
        public static event Action<QuestionsData> OnStartTable = _ => { };
        public static event Action<FigureColorPollData> OnStartFigureColor = _ => { };
        public static event Action<ThemeData> OnStartTheme = _ => { };
        
        private static QuestionsData _lastDiagramData;
        private static QuestionsData _lastTableData;
        private static FigureColorPollData _lastFigureColorPollData;

        public static void StartPicturesPoll(PicturesPollData data)
        {
            OnStartPictures?.Invoke(data);
        }

        public static void StartMatrixPoll(MatrixQuestionsData data)
        {
            OnStartMatrix?.Invoke(data);
        }

        public static void StartFinalPoll(QuestionsData data)
        {
            OnStartFinal?.Invoke(data);
        }
        
        public static void HandleDiagramPollStarted(QuestionsData data)
        {
            // Individual polls go straight to listeners, while team polls wait for
            // StartTeamDiagramPoll.
            if (data.IsForTeam)
            {
                _lastDiagramData = data;
                return;
            }

            OnStartDiagram?.Invoke(data);
        }
        
        public static void HandleTablePollStarted(QuestionsData data)
        {
            if (data.IsForTeam)
            {
                _lastTableData = data;
                return;
            }

            OnStartTable?.Invoke(data);
        }
        
        public static void HandleFigureColorStarted(FigureColorPollData data)
        {
            _lastFigureColorPollData = data;
        }

        public static void StartTeamDiagramPoll()
        {
            // Does nothing until a team diagram poll has been stored.
            if (_lastDiagramData != null) OnStartDiagram?.Invoke(_lastDiagramData);
        }

        public static void StartTeamTablePoll()
        {
            if (_lastTableData != null) OnStartTable?.Invoke(_lastTableData);
        }

        public static void StartTeamFigureColorPoll()
        {
            if (_lastFigureColorPollData != null) OnStartFigureColor?.Invoke(_lastFigureColorPollData);
        }

        public static void StartTheme(ThemeData data) => OnStartTheme?.Invoke(data);
    }
}
