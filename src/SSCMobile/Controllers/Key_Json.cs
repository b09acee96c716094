namespace SSCMobile.Controllers
{
    /// <summary>
    /// A Key/Value pair sent as JSON; Error uses Key "-100".
    /// </summary>
    public class Key_Json
    {
        public string Key;
        public string Value;
    }

    public class Key_Json_EX
    {
        public string Code;
        public string Key;
        public string Value;
    }
}
