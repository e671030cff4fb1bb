/*
 * Reads the newest message entry for the latest-items view. The constructor makes sure the adapter
 * queries a Heilpraktiker access. GetApcInfosAsync builds a question pool filtered to the
 * latest-message category, takes its first question and reads the message, title, timestamp and
 * URL fields from it through an OverlayStringFormatter. When nothing is found, the method returns
 * null.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Model.AccessLayer.User;
using de.brirotor.Heilpraktiker.Shared.Models;
using de.brirotor.Heilpraktiker.Model.Format;
using de.brirotor.Heilpraktiker.Model.Formatters.OverlayString;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace de.brirotor.Heilpraktiker.Model.Repository.Latest
{
    /// <summary>
    /// Das ist ein Adapter zwischen dem ViewModellen für die neu hinzugekommenen Fragenblöcken und der alten Datenbank-Implementierung
    /// </summary>
    public partial class LatestAccess
    {

        AccessLayer.IDbAccess access;

        public LatestAccess(AccessLayer.IDbAccess access)
        {
            // The caller's access is kept only when it is already set to Fair_HP_Heilpraktiker.
            // For any other exam type, a new HeilpraktikerAccess with its own Connection is built.
            if(access.CurrentExamType != Common.ExamType.Fair_HP_Heilpraktiker)
            {
                access = new AccessLayer.CommandBased.HeilpraktikerAccess(new Util.TraceExtender("Heilpraktiker"), new Data.Connection());
            }

            this.access = access;
        }

        /// <summary>
        /// Aktuelles Jahr und aktuelles Bundesland wird angefordert
        /// </summary>
        /// <returns></returns>
        public async Task<LatestItem> GetApcInfosAsync()
        {

            var year = UserSettings.Jahr;
            var state = UserSettings.Bundesland;

            var category = new LeitungsreferenzFilter();
            category.Add(new LatestMessageCategoryKeyClass());

            // Only the Leitungsreferenz filter carries a value, the latest-message category key;
            // the other filters are passed empty.
            var q = await access.CreateQuestionPoolAsync(false, new SubjectFilter(), category, new YearFilter(), new StateFilter(), "00");

            // A null pool makes q?.Count null, and the comparison is then false. A null pool and
            // an empty pool both fall through to the null result.
            if (q?.Count > 0)
            {
                // Only the first question of the pool is wrapped, so every field below is read
                // from that one entry.
                OverlayStringFormatter formatter = new OverlayStringFormatter(new QuestionCollection() { q.First() });

                return new LatestItem(
                    DateTime.Now,
                    Value: formatter.Format("Messages"),
                    Title: formatter.Format("Title"),
                    Date: formatter.Format("TitleTimeStamp", Format.Format.DateFormat),
                    Url: formatter.Format("URL")
                   );
            }
            else
            {
                // Callers must handle null when no message entry exists.
                return null;
            }
        }
    }
}
