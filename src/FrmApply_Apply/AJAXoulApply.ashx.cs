/*
 * Returns an outlay-code list as JSON for a dropdown, picked by the posted kind "q" and year
 * "tsbYear". ProcessRequest reads the form values and writes nothing when "q" is missing or empty.
 * getoulayJSONString maps kinds "0" to "3" to one of four queries on codOutlayCodeTBase01. It
 * keeps only rows whose code starts with "04" or "0251", HTML-encodes the code, name and level
 * fields, and indents each name by its level. The filtered items go into a ResultClass that is
 * serialized with Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using System.Data;
using codOutlayCodeT.Biz; 

namespace Apply.Web.FrmApply_Apply
{
    /// <summary>
    /// AJAXoulApply 的摘要描述
    /// </summary>
    public class AJAXoulApply : IHttpHandler
    {
        /// <summary>
        /// One dropdown entry: IText is the indented display text, IValue the outlay code, and
        /// ILevel the row's oulLevelEnd value.
        /// </summary>
        public class DDLOutlayCodeItem 
        {
            public string IText { get; set; }
            public string IValue { get; set; }
            public string ILevel { get; set; }
        }

        /// <summary>
        /// Serialized as the response body. success and msg are never set here, so they always
        /// serialize as false and null.
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
            public List<DDLOutlayCodeItem> codOutlayCodeItem { set; get; }
        }
       
        public void ProcessRequest(HttpContext context)
        {
           
            context.Response.ContentType = "text/plain";
            string param1 = context.Request.Form["q"];
            // Read before the empty check on "q", so the year is converted even when no query
            // runs.
            int tmpYear = DBConver.ToInt(context.Request.Form["tsbYear"]);
            if (string.IsNullOrEmpty(param1))
            {
                param1 = "";
            }
            
            // An empty or missing "q" leaves the response body empty rather than returning a JSON
            // result.
            if (!param1.Equals("")) {
                // 取得計畫序字串
                string tmpJSONString = getoulayJSONString(param1, tmpYear);
                context.Response.Write(tmpJSONString);            
            }
        }
        
        public string getoulayJSONString(string tmpOutlayKind,int tmpYear)
        {
            DataTable tmpDT = new DataTable();
            List<DDLOutlayCodeItem> tmpcodOutlayCodeItem = new List<DDLOutlayCodeItem>();
            ResultClass tmpResult = new ResultClass();
            // Any kind other than "0" to "3" keeps the empty DataTable from above. The row check
            // below then fails and the result carries a null item list.
            if (tmpOutlayKind.Equals("0")) {
                tmpDT = new codOutlayCodeT.Biz.codOutlayCodeTBase01().getOulayDataForKindNot12(tmpYear);     
            }
            else if (tmpOutlayKind.Equals("1"))
            {
                tmpDT = new codOutlayCodeT.Biz.codOutlayCodeTBase01().getOulayDataForKind1(tmpYear);       
            }
            else if (tmpOutlayKind.Equals("2"))
            {
                tmpDT = new codOutlayCodeT.Biz.codOutlayCodeTBase01().getOulayDataForKind2(tmpYear);       
            }
            else if (tmpOutlayKind.Equals("3"))
            {
                tmpDT = new codOutlayCodeT.Biz.codOutlayCodeTBase01().getOulayDataForKindNotALL(tmpYear);       
            }
            
            
            // With no rows, codOutlayCodeItem is never assigned and serializes as null, not as an
            // empty array.
            if (tmpDT.Rows.Count > 0) {
                // 改為依層級顯示 //
                foreach (DataRow dr in tmpDT.Rows)
                {
                    // Rows whose code has neither prefix are dropped without notice, so the list
                    // can be empty even when the query returned rows.
                    if(dr["oulOutlayCode"].ToString().StartsWith("04") | dr["oulOutlayCode"].ToString().StartsWith("0251"))
                    {
                        var htmlencoder = HttpContext.Current.Server;
                        string tmpoulOutlayCode = htmlencoder.HtmlEncode(dr["oulOutlayCode"].ToString());
                        string tmpoulOutlayName = tmpoulOutlayCode + " " + htmlencoder.HtmlEncode(dr["oulOutlayName"].ToString());
                        string tmpoulLevelEnd = htmlencoder.HtmlEncode(dr["oulLevelEnd"].ToString());
                        DDLOutlayCodeItem tmpDDLItem = new DDLOutlayCodeItem();
                        switch (htmlencoder.HtmlEncode(dr["oulLevel"].ToString()))
                        {
                            case "2":
                                tmpoulOutlayName = "　" + tmpoulOutlayName;
                                break;
                            case "3":
                                tmpoulOutlayName = "　　" + tmpoulOutlayName;
                                break;
                            case "4":
                                tmpoulOutlayName = "　　　" + tmpoulOutlayName;
                                break;
                        }
                        tmpDDLItem.IText = tmpoulOutlayName;
                        tmpDDLItem.IValue = tmpoulOutlayCode;
                        tmpDDLItem.ILevel = tmpoulLevelEnd;
                        tmpcodOutlayCodeItem.Add(tmpDDLItem);
                    }
                }
                tmpResult.codOutlayCodeItem = tmpcodOutlayCodeItem;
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
