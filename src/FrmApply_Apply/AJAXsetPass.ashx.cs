/*
 * Sets or clears a pass flag on a batch of applications posted as JSON, with the current session
 * user recorded as the one who passed them. ProcessRequest reads the user name from the session
 * and the "Array" form field, deserializes it into tsbApply items and hands them to
 * setApplyPassFlag. setApplyPassFlag updates each item inside one TransactionScope and reports
 * success or the exception message as JSON.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using System.Transactions;
using tsbApplyT.Biz;

namespace Apply.Web.FrmApply_Apply
{
    /// <summary>
    /// AJAXsetPass 的摘要描述
    /// </summary>
    public class AJAXsetPass : IHttpHandler, IRequiresSessionState
    {

        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
        }

        /// <summary>
        /// One posted entry. Year and ApplyNo arrive as strings and are converted with atoi, and
        /// IsCheck is compared as text.
        /// </summary>
        public class tsbApply
        {
            public string Year { get; set; }
            public string ApplyNo { get; set; }
            public string IsCheck { get; set; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Needs the session entry "default_UserName", which the handler reads before it looks
            // at the form data.
            string tmpUserName = context.Session["default_UserName"].ToString();
            string param1 = context.Request.Form["Array"];

            if (string.IsNullOrEmpty(param1))
            {
                param1 = "";
            }

            if (!param1.Equals(""))
            {
                List<tsbApply> tmpLS_tsbApply = JsonConvert.DeserializeObject<List<tsbApply>>(param1);

                string tmpJSONString = setApplyPassFlag(tmpLS_tsbApply, tmpUserName);
                context.Response.Write(tmpJSONString);
            }
        }

        public string setApplyPassFlag(List<tsbApply> tmpLS_tsbApply, string tmpPassUser)
        {
            ResultClass tmpResult = new ResultClass();
            // Transaction
            using (TransactionScope ts = new TransactionScope())
            {
                try
                {
                    foreach (var X in tmpLS_tsbApply)
                    {
                        string IsCheck = "0";
                        // Case-insensitive, so "True" and "TRUE" also give "1". Any other text
                        // gives "0".
                        if (X.IsCheck.ToLower().Equals("true")) {
                            IsCheck = "1";
                        }

                        new tsbApplyTBase01().Update_tsbPassFlag(ToolsFun.StrFun.atoi(X.Year),
                            ToolsFun.StrFun.atoi(X.ApplyNo), IsCheck, tmpPassUser);
                    }

                    ts.Complete();
                    tmpResult.success = true;
                    tmpResult.msg = "審核修改完成";
                }
                catch (Exception ex)
                {                    
                    tmpResult.success = false;
                    tmpResult.msg = ex.Message;                    
                }
            }            
            return JsonConvert.SerializeObject(tmpResult);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
