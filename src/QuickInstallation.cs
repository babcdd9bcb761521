/*
 * Builds the user details for an unattended install from the current Windows user name, a product
 * key and an e-mail domain. It hands them to ZMCfgHandler.ConfigureInstallation at most once per
 * process, using GUIContext.UserConfig as the guard, and logs errors instead of throwing them.
 */
using System;

using ZMUtilities;
using GUIFuncLib;

namespace CyreZo
{
    public class QuickInstallation
    {
        string strUserName;
        string strEmail,strProductKey;
        public string ProductKey
        {
            get
            {
              return  strProductKey;
            }
            set
            {
                strProductKey = value;
            }
        }
        public string EmailSuffix
        {
            get
            {
                return strEmail;
            }
            set
            {
                strEmail = strUserName + "@" + value;
            }
        }
	
        public QuickInstallation()
        {
            strUserName = Environment.UserName;
            // strEmail is still null at this point, so the address reads "user@" until EmailSuffix
            // is set.
            strEmail = strUserName + "@" + strEmail;
        }
        public void StartInstallation()
        {
            try
            {
                if (!GUIContext.UserConfig)
                {

                    ZMCfgLib.ZMCfgHandler.Instance.ConfigureInstallation(GUIContext.ApplicationPath, FillUserDetails());
                    // Set only after ConfigureInstallation returns, so a failure leaves it false.
                    GUIContext.UserConfig = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.ConfigLogger.Log(ex, false);
            }
        }
        private ZMCfgLib.UserDetail FillUserDetails()
        {
            ZMCfgLib.UserDetail objDetail = new ZMCfgLib.UserDetail();
            objDetail.Username = strUserName;
            objDetail.Email = strEmail;
            objDetail.ProductKey = strProductKey;
            return objDetail;
        
        }
    }
}
