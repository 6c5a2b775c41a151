using System;
using System.Linq;

namespace GreekEcrs.CitizenIII.Models
{
    /// <summary>
    /// 出 d指令入参
    /// </summary>
    public class SetDepartmentsCommand
    {
        /// <summary>
        /// 部门编号
        /// </summary>
        public int DepartmentNumber { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 关联的产品别
        /// </summary>
        public int CategoryNubmer { get; set; }


        public override string ToString()
        {
            // The department name is cut to 30 characters and must not be null. The linked
            // category number is always sent.
            return $"d/{DepartmentNumber}/{DepartmentName.Substring(0,Math.Min(DepartmentName.Length,30))}/{CategoryNubmer}";
        }
       
    }
}
