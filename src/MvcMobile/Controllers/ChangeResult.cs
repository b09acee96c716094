namespace MvcMobile.Controllers
{
    using System.Web.Mvc;
    using log4net;
    using PagedList;
    using paul.helper;
    using SSC.Business;
    using ssc.entity;
    using ssc.repository;
    using ssc.service;
    using ssc.system;
    using ssc.utility;
    using SSC.Entity;
    using ssc.entity.dto;
    using System.Web;
    using TalviDor;
    using TalviDor.ViewModels;
    using Common.QueryHelper;
    using System.Data.SqlClient;
    using Utity.Extension;
    using System.Data.Common;
    using System.Xml.Schema;


    /// <summary>
    /// Result of a balance change, with every field kept as a string, so callers parse status,
    /// userMoney and money themselves.
    /// </summary>
    public class ChangeResult
    {
        public string status { get; set; }
        public string userMoney { get; set; }
        public string money { get; set; }
        public string code { get; set; }
        public string msg { get; set; }

    }
}
