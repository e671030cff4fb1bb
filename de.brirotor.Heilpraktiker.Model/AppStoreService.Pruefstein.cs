/*
 * Adds the exam-type purchase path to AppStoreService: ProductIdFor turns an ExamType into its
 * store product id, KaufPruefstein buys that id through KaufePruefung, and GetProductPriceInfo
 * reports whether GetVerfuegbarePruefungen lists a given id.
 */
using System.Threading.Tasks;
using de.brirotor.Heilpraktiker.Common;

namespace de.brirotor.Heilpraktiker.Model
{
    public partial class AppStoreService
    {
        protected AppStoreService() { }

        /// <summary>
        /// The store product that unlocks the question bank of one exam type.
        /// </summary>
        internal static string ProductIdFor(ExamType examType) => $"de.jalrera.hppsych.{examType.ToString().ToLower()}";

        public async Task<bool> GetProductPriceInfo(string productId)
        {
            // True only when the returned dictionary has the requested id as a key.
            return (await GetVerfuegbarePruefungen([productId]).ConfigureAwait(false)).ContainsKey(productId);
        }

        public Task<bool> KaufPruefstein(ExamType examType)
        {
            return KaufePruefung(ProductIdFor(examType));
        }

        public partial Task<bool> KaeufeWiederherstellen();
    }
}
