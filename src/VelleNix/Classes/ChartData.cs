namespace VelleNix.Classes
{
    /// <summary>
    /// One chart column: its name and the number counted for it.
    /// </summary>
    public class ChartData
    {
        public string ColumnName { get; set; }

        public int ColumnValue { get; set; }

        public ChartData(string pColumnName, int pColumnValue)
        {
            this.ColumnName = pColumnName;
            this.ColumnValue = pColumnValue;
        }
    }
}
