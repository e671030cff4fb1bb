using de.brirotor.Heilpraktiker.Model;
using Microsoft.Maui.Storage;

namespace de.brirotor.Heilpraktiker.Model.Licensing
{
    public class Security
    {
    }

    public interface ILicense
    {
        ExamType ExamType { get; }
        /// <summary>Held only after a successful purchase of the exam type's product.</summary>
        bool IsLicensed { get; }
        Task<bool> KaufenAsync();
    }

    /// <summary>
    /// One licence per exam type, bought through the app's AppStoreService.
    /// </summary>
    public class LicenseService
    {
        public IReadOnlyDictionary<ExamType, ILicense> Licenses { get; } =
            Enum.GetValues<ExamType>().ToDictionary(examType => examType, examType => (ILicense)new License(examType));

        class License(ExamType examType) : ILicense
        {
            public ExamType ExamType => examType;

            public bool IsLicensed => Preferences.Get($"Lizenz_{examType}", false);

            public async Task<bool> KaufenAsync()
            {
                if (await AppStoreService.Instance.KaufPruefstein(examType))
                {
                    Preferences.Set($"Lizenz_{examType}", true);
                }
                return IsLicensed;
            }
        }
    }
}
