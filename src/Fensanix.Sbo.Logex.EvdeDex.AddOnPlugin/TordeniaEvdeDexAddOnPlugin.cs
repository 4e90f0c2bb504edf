/*
 * Hooks custom menus into an SBO add-on host and opens forms from them. AddMenuItems builds an
 * outer popup under the root menu and a nested popup inside it, and hangs two string entries on
 * the nested one. OnMenuEvent matches those entries' UIDs and opens a new user form for the one
 * clicked. InitializePlugin caches the add-on's form helper after the base setup.
 */
using System;
using System.Reflection;
using System.IO;
using Fensanix.Foundation.Data;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Externals;
using Fensanix.Foundation.Math;
using Fensanix.Foundation.SboGui;
using Fensanix.Foundation.SboGui.Forms;
using Fensanix.Foundation.SboGui.Utilities;
using Fensanix.Foundation.Utilities;
using Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Definitions;
using Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin.Forms;

namespace Fensanix.Sbo.Logex.EvdeDex.AddOnPlugin
{
    public class TordeniaEvdeDexAddOnPlugin : SboAddOnPlugin
    {
        /// <summary>
        /// Taken from AddOn in InitializePlugin, so it stays null until that method has run.
        /// </summary>
        FormHelper m_formHelper;

        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        string m_mainLicenseType = "AddOnUser";

        public TordeniaEvdeDexAddOnPlugin(SboAddOn addOn) : base(addOn)
        {
        }

        public override void InitializePlugin()
        {
            // The base setup runs first, and only then is the form helper read from AddOn.
            base.InitializePlugin();

            m_formHelper = AddOn.FormHelper;
        }

        public override void OnMenuEvent(MenuEventArgs e)
        {
            base.OnMenuEvent(e);

            // The UI raises menu events both before and after the action, so returning on the
            // before pass makes each click open only one form.
            if (e.BeforeAction)
                return;

            switch (e.MenuUID)
            {
                case TordeniaMenuUIDEvdeDex.TRANSPORT_ORDER:
                {
                    // Every click gets a fresh unique ID, so repeated clicks open separate form
                    // instances instead of reusing one.
                    RbTransportOrderForm form = new RbTransportOrderForm(AddOn, SboApplicationHelper.GetUniqueID(), null);
                    AddOn.AddUserForm(form);
                    break;
                }

                case TordeniaMenuUIDEvdeDex.OPEN_SALES_ORDERS:
                {
                    RbOpenSalesOrderForm form = new RbOpenSalesOrderForm(AddOn, SboApplicationHelper.GetUniqueID(), null);
                    AddOn.AddUserForm(form);
                    break;
                }
            }
        }

        public override void AddMenuItems(SAPbouiCOM.Application application, SAPbouiCOM.MenuItem rootMenuItem, SAPbouiCOM.MenuItem addOnMenuItem)
        {
            base.AddMenuItems(application, rootMenuItem, addOnMenuItem);
            
            // The outer popup sits under the root menu item and is the one that gets the image
            // below.
            SAPbouiCOM.MenuItem tordeniaRootMenu = SboApplicationHelper.AddMenuItem(application, rootMenuItem,
                "TORDENIA_ROOT",
                LocalizerHelper.GetMessage(this.AddOn.ScreenLocalizer, "Logex.AddOn.Menu.Root"),
                SAPbouiCOM.BoMenuType.mt_POPUP, false);

            // This nested popup uses the same localized caption as its parent, and both menu
            // entries are added under it rather than under the outer popup.
            SAPbouiCOM.MenuItem rootMenu = SboApplicationHelper.AddMenuItem(application, tordeniaRootMenu, "TORDENIA_0031",
                LocalizerHelper.GetMessage(this.AddOn.ScreenLocalizer, "Logex.AddOn.Menu.Root"),
                SAPbouiCOM.BoMenuType.mt_POPUP, false);
            
            // If setting the image fails, the error and the full path are logged and menu building
            // goes on, so both entries are still added.
            try
            {
                tordeniaRootMenu.Image = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources\\Fensanix.jpg");
            }
            catch (Exception ex)
            {
                s_log.Error("", ex);
                s_log.ErrorFormat("Load image failed. Path: '{0}'", Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources\\Fensanix.jpg"));
            }

            SboApplicationHelper.AddMenuItem(application, rootMenu, TordeniaMenuUIDEvdeDex.TRANSPORT_ORDER, 
                LocalizerHelper.GetMessage(this.AddOn.ScreenLocalizer, "Logex.EvdeDex.AddOn.Menu.TransportOrderForm"),
                SAPbouiCOM.BoMenuType.mt_STRING);

            SboApplicationHelper.AddMenuItem(application, rootMenu, TordeniaMenuUIDEvdeDex.OPEN_SALES_ORDERS, 
                LocalizerHelper.GetMessage(this.AddOn.ScreenLocalizer, "Logex.EvdeDex.AddOn.Menu.OpenSalesOrderForm"),
                SAPbouiCOM.BoMenuType.mt_STRING);
        }

        /// <summary>
        /// Empty override, so nothing is written when this is called.
        /// </summary>
        public override void SaveFeedbackDataToDatabase()
        {

        }
    }
}
