using System;
using System.Data;

namespace DataManager
{
	/// <summary>
	/// 实体数据：DBCommon.FillEntity 填充的数据集，页面的表格绑定它或它的表（如 "wzdt"）。
	/// </summary>
	public class EntityData : DataSet
	{
		public EntityData()
		{
		}
	}
}
