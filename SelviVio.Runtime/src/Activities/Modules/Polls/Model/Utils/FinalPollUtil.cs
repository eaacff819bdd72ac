/*
 * Builds tab-separated lines for exporting final poll results, as a fixed header followed by one
 * row per stored user record.
 */
using SelviVio.Runtime.Libs.SerializationLib.Model.Data.Stored.User;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Activities.Modules.Polls.Model.Utils
{
    public static class FinalPollUtil
    {
        public static string GetTsvLineHeader()
        {
            return ParsingUtil.CreateTsvLine(new[]
            {
                "Email",
                "Name",
                "Position",
                "Company",
                "Result Score",
                "Time",
                "Number of Trying",
                "ActivityStartId"
            });
        }
        
        /// <summary>
        /// Reads the record's universal data by position: strings for the first four columns,
        /// floats for score and time, the first int, and the long. Any missing entry becomes an
        /// empty string or 0, so short arrays still give a full row with columns in header order.
        /// </summary>
        public static string GetTsvLine(UniversalServerUserData result)
        {
            string[] strArray   = result.Data.StringArray;
            int[]    intArray   = result.Data.IntArray;
            float[]  floatArray = result.Data.FloatArray;
            string   email      = strArray.Length > 0 ? strArray[0] : string.Empty;
            string   name       = strArray.Length > 1 ? strArray[1] : string.Empty;
            string   position   = strArray.Length > 2 ? strArray[2] : string.Empty;
            string   company    = strArray.Length > 3 ? strArray[3] : string.Empty;
            // FloatArray holds score then time, the order in which QuestionsSubview's
            // SetUniversalSerialized writes them.
            float    score      = floatArray.Length > 0 ? floatArray[0] : 0;
            float    time       = floatArray.Length > 1 ? floatArray[1] : 0;
            int      resultKind = intArray.Length > 0 ? intArray[0] : 0;
            long     activityStartId = result.Data.Long;
            
            return ParsingUtil.CreateTsvLine(new[]
            {
                email,
                name,
                position,
                company,
                score.ToString(),
                time.ToString(),
                resultKind.ToString(),
                activityStartId.ToString()
            });
        }
    }
}
