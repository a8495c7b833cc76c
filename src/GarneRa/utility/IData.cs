namespace GarneRa.utility
{
    /// <summary>
    /// A row type of a ';' separated text table, filled by Utils.LoadTextData.
    /// </summary>
    public interface IData
    {
        void ParseData(string[] _data);
    }
}
