/*
 * A single shared instance that reads settings from environment variables on every property
 * access, falling back to fixed local defaults.
 */
using System;

namespace ZalvoLio.Frame.Config
{
    /// <summary>
    /// 当前配置信息:数据库连接、提供程序名称、上传目录(环境变量,缺省指向本机)
    /// </summary>
    public class CurConfigInfo
    {
        private static readonly CurConfigInfo _instance = new CurConfigInfo();

        private CurConfigInfo()
        {
        }

        public static CurConfigInfo Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 是否试用版:没有授权,始终是试用版
        /// </summary>
        public bool isTrialVer
        {
            get { return true; }
        }

        /// <summary>
        /// 数据库连接字符串
        /// </summary>
        public string ConnectionString
        {
            // When CRM_CONNECTION_STRING is unset, the default string is built with CRM_PG_PORT,
            // which itself defaults to 5433. The default string is built even when the variable is
            // set.
            get { return Setting("CRM_CONNECTION_STRING", "Host=localhost;Port=" + Setting("CRM_PG_PORT", "5433") + ";Database=crm;Username=crm;Password=crm"); }
        }

        /// <summary>
        /// 数据提供程序名称
        /// </summary>
        public string ProviderName
        {
            // Must name a factory registered with DbProviderFactories, or Database's constructor
            // fails.
            get { return Setting("CRM_PROVIDER", "System.Data.SqlClient"); }
        }

        /// <summary>
        /// 上传文件的绝对路径(以目录分隔符结尾)
        /// </summary>
        public string UploadPath
        {
            get { return Setting("CRM_UPLOAD_PATH", "/tmp/crm-upload/"); }
        }

        private static string Setting(string name, string defaultValue)
        {
            string value = Environment.GetEnvironmentVariable(name);
            // An empty variable counts as unset.
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
