/*
 * Question lists by role; WrongQuestionCollections removes every entry whose QuestionRefId equals
 * the given id, duplicates included.
 */
using de.brirotor.Heilpraktiker.Shared.Models;

namespace de.brirotor.Heilpraktiker.Collections
{
    public class QuestionCollection : List<Question>
    {
    }

    public class WrongQuestionCollections : QuestionCollection
    {
        public void DeleteWrongQuestionById(string questionRefID) => RemoveAll(q => q.QuestionRefId == questionRefID);
    }
}
