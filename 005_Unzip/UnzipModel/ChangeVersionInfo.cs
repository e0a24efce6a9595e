namespace UnzipModel
{
    /// <summary>
    /// The INI value that the helper writes: Key in Section of the file at ConfigPath.
    /// </summary>
    public class ChangeVersionInfo
    {
        public string ConfigPath { get; set; }

        public string Section { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
