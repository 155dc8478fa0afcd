/*
 * Sets up a Unity container once at application start and fills each new session through
 * Stubs.SignIn.FillSession. Before every page handler runs, it builds up that page from the
 * container. The container is a static shared by all requests, so the registrations made in
 * Application_Start are the ones every BuildUp resolves against.
 */
using System;
using System.Web;
using System.Web.UI;
using Unity;

namespace Apply.Web
{
    public class Global : HttpApplication
    {
        /// <summary>
        /// Assigned once in Application_Start and only read afterwards.
        /// </summary>
        private static IUnityContainer container;

        protected void Application_Start(object sender, EventArgs e)
        {
            // Each line maps a service interface to its concrete class, so a page property of type
            // ItsbApplyService is given a tsbApplyService when the page is built up.
            container = new UnityContainer()
                .RegisterType<tsbApplyT.Interface.Service.ItsbApplyService, tsbApplyT.Interface.Service.tsbApplyService>()
                .RegisterType<tsbApplyDtlT.Interface.Service.ItsbApplyDtlService, tsbApplyDtlT.Interface.Service.tsbApplyDtlService>()
                .RegisterType<codPlanCodeT.Interface.Service.IcodPlanCodeService, codPlanCodeT.Interface.Service.codPlanCodeService>()
                .RegisterType<codDepartNameT.Interface.Service.IcodDepartNameService, codDepartNameT.Interface.Service.codDepartNameService>()
                .RegisterType<codOutlayCodeT.Interface.Service.IcodOutlayCodeService, codOutlayCodeT.Interface.Service.codOutlayCodeService>()
                .RegisterType<codBgtOriginT.Interface.Service.IcodBgtOriginService, codBgtOriginT.Interface.Service.codBgtOriginService>()
                .RegisterType<codAccKindNameT.Interface.Service.IcodAccKindNameService, codAccKindNameT.Interface.Service.codAccKindNameService>()
                .RegisterType<codBizNameT.Interface.Service.IcodBizNameService, codBizNameT.Interface.Service.codBizNameService>();
        }

        protected void Session_Start(object sender, EventArgs e)
        {
            Stubs.SignIn.FillSession(Session);
        }

        // 頁面執行前注入 [Dependency] 屬性
        protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            // Handlers that are not a Page are skipped because "as" yields null. BuildUp gets the
            // runtime type, so properties declared on the concrete page class are found.
            var page = Context.Handler as Page;
            if (page != null) container.BuildUp(page.GetType(), page);
        }
    }
}
