using System.Threading.Tasks;

namespace de.brirotor.Heilpraktiker.Model
{
    /// <summary>
    /// Purchases go through a platform implementation; each call reports success as a bool.
    /// </summary>
    public abstract class AppStoreService
    {
        protected AppStoreService() { }

        public abstract Task<bool> GetProductPriceInfo(string productId);

        public abstract Task<bool> KaufPruefstein(ExamType examType);

        /// <summary>
        /// App shows a success or an error message depending on this result.
        /// </summary>
        public abstract Task<bool> KaeufeWiederherstellen();
    }
}
