namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 餐厅的桌台
    /// </summary>
    public class RestaurantTable
    {
        /// <summary>
        /// 桌台的Id（范围 0 - 999）
        /// </summary>
        public int TableIndex { get; set; }

        /// <summary>
        /// 桌台是否开放
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// 桌台的说明（最长20字）
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// 桌台的备注（最长20字）
        /// </summary>
        public string Comments { get; set; } = string.Empty;

        /// <summary>
        /// Mode 0 of the table command writes the table definition. The command starts with a
        /// double-quote character, and the text fields are inserted with '/' as '-'.
        /// </summary>
        public string SetString()
        {
            return $"\"/0/{TableIndex}/{(IsActive?"1":"0")}/{ Description.Replace("/", "-")}/{ Comments.Replace("/", "-") }/";
        }

        /// <summary>
        /// Mode 1 reads a table's definition. Only the index is sent, and the other fields are left
        /// empty.
        /// </summary>
        public string GetTableInfoString()
        {
            return $"\"/1/{TableIndex}////";
        }
    }
}
