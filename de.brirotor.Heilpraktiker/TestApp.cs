/*
 * An App subclass for tests that holds static Moq doubles for database, tutorial, security,
 * license and dispatcher access. Every test using them shares the same instances, so setups and
 * recorded calls carry over between tests.
 */
using de.brirotor.Heilpraktiker;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.Licensing;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Moq;

namespace de.brirotor.Heilpraktiker
{
    public class TestApp : App
    {

        public static Mock<IDbAccess> DbAccessDouble = new();
        public static Mock<ITutorialAccess> TutorialAccessDouble = new();
        public static Mock<Security> SecurityDouble = new();
        public static Mock<LicenseService> LicenceAccessDouble = new();
        public static Mock<IDispatcher> DispatcherAccessDouble = new();

        public TestApp(AppStoreService appStoreService) : base(appStoreService)
        {
        }
  
    }
}
