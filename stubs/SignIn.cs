// Stand-in for the larger budget system's sign-in, which this project does not hold.
// It fills the session values that sign-in sets (year, unit, user) from Web.config appSettings.
using System.Configuration;
using System.Web.SessionState;

namespace Apply.Web.Stubs
{
    public static class SignIn
    {
        public static void FillSession(HttpSessionState session)
        {
            foreach (string key in new[] { "default_Year", "default_UnitNo", "default_UserName" })
                session[key] = ConfigurationManager.AppSettings[key];
        }
    }
}
