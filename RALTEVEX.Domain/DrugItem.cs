/*
 * Models one drug row for data binding. The bound properties share Set, which stores a new value
 * and raises PropertyChanged only when the value differs, so views refresh on real changes. The
 * plain auto-properties raise nothing, and MapHelper fills both kinds from the service drug types.
 * Clone gives each copy its own dosage-mode states and no listeners, so editing a copy neither
 * notifies the original's subscribers nor changes its IsChange flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// 处方中的一种药品(选药, 推荐, 处方预览共用)。属性改变时通知界面。
    /// 用法用量有三种取法(ModeIndex): 0按年龄, 1按体重, 2常规; DrugDosageMode[i].IsChange表示该取法下的用量已被药师修改
    /// </summary>
    public class DrugItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so that code outside the class can raise a change notification with any sender
        /// and property name.
        /// </summary>
        public void RaisePropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            // Uses the type's default equality: setting Number from 2 to 2 raises nothing, while 2
            // to 2.5 raises one event for "Number".
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                RaisePropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Backing fields for the notifying properties; assign through the properties, because
        /// writing a field directly skips the notification.
        /// </summary>
        private long id;
        private string name;
        private double number;
        private string unit;
        private string dosage;
        private string specification;
        private double price;
        private bool isSelected;
        private int modeIndex;
        private bool conflict;
        private bool hasStock;
        private string tip_;
        private string drugBackground;

        /// <summary>
        /// 药品编号
        /// </summary>
        public long Id { get { return id; } set { Set(ref id, value, "Id"); } }
        /// <summary>
        /// 通用名称
        /// </summary>
        public string Name { get { return name; } set { Set(ref name, value, "Name"); } }
        /// <summary>
        /// 数量
        /// </summary>
        public double Number { get { return number; } set { Set(ref number, value, "Number"); } }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get { return unit; } set { Set(ref unit, value, "Unit"); } }
        /// <summary>
        /// 用法用量
        /// </summary>
        public string Dosage { get { return dosage; } set { Set(ref dosage, value, "Dosage"); } }
        /// <summary>
        /// 规格
        /// </summary>
        public string Specification { get { return specification; } set { Set(ref specification, value, "Specification"); } }
        /// <summary>
        /// 单价
        /// </summary>
        public double Price { get { return price; } set { Set(ref price, value, "Price"); } }
        /// <summary>
        /// IsSelected notifies, so a checkbox bound to it follows changes made in code.
        /// </summary>
        public bool IsSelected { get { return isSelected; } set { Set(ref isSelected, value, "IsSelected"); } }
        /// <summary>
        /// 当前用量取法, 见DrugDosageMode
        /// </summary>
        public int ModeIndex { get { return modeIndex; } set { Set(ref modeIndex, value, "ModeIndex"); } }
        /// <summary>
        /// 上一次取到用量的取法, 取用量失败时退回到它
        /// </summary>
        public int OldModeIndex { get; set; }
        /// <summary>
        /// 与其它药品有配伍禁忌
        /// </summary>
        public bool Conflict { get { return conflict; } set { Set(ref conflict, value, "Conflict"); } }
        /// <summary>
        /// 有库存
        /// </summary>
        public bool HasStock { get { return hasStock; } set { Set(ref hasStock, value, "HasStock"); } }
        /// <summary>
        /// 与诊断相关的用药提示
        /// </summary>
        public string tip { get { return tip_; } set { Set(ref tip_, value, "tip"); } }
        /// <summary>
        /// 行背景色, 如"#f4faff"
        /// </summary>
        public string DrugBackground { get { return drugBackground; } set { Set(ref drugBackground, value, "DrugBackground"); } }

        /// <summary>
        /// 连锁在售编号
        /// </summary>
        public long chainSelld { get; set; }
        /// <summary>
        /// 药店在售编号
        /// </summary>
        public long storeSelld { get; set; }
        /// <summary>
        /// 限推数量, 0或负数表示不限
        /// </summary>
        public int limit { get; set; }
        /// <summary>
        /// This and the other auto-properties below give no change notification, so a bound view
        /// does not see later changes to them.
        /// </summary>
        public bool IsChineseHerb { get; set; }
        /// <summary>
        /// 批准文号
        /// </summary>
        public string apprNumber { get; set; }
        /// <summary>
        /// 医保药品
        /// </summary>
        public bool IsShebao { get; set; }
        /// <summary>
        /// 用量已由终端给定, 不再按年龄查询
        /// </summary>
        public bool IsTerminalDosage { get; set; }
        /// <summary>
        /// 成分
        /// </summary>
        public string compositionList { get; set; }
        /// <summary>
        /// 用药注意事项
        /// </summary>
        public string notice { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string batch { get; set; }
        public string CompanyName { get; set; }
        /// <summary>
        /// Set to true by MapHelper when the service gave isAdvance or isHighSale as 1.
        /// </summary>
        public bool IsAdvance { get; set; }
        /// <summary>
        /// 0处方药 1非处方药
        /// </summary>
        public int Otc { get; set; }
        /// <summary>
        /// MapHelper sets 1 when controllpinType is 1, otherwise 2 when rcmdDrug is 1, otherwise
        /// the service value.
        /// </summary>
        public int DrugType { get; set; }

        /// <summary>
        /// 三种用量取法(0按年龄, 1按体重, 2常规)各自的状态
        /// </summary>
        public List<DrugDosageModeItem> DrugDosageMode { get; set; } = new List<DrugDosageModeItem>()
        {
            new DrugDosageModeItem(), new DrugDosageModeItem(), new DrugDosageModeItem()
        };

        /// <summary>
        /// 浅拷贝, 但用量取法的状态各自一份; 拷贝没有原来的PropertyChanged订阅者
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone also copies the event's delegate field, so the copy would still call
            // the original's handlers if the field were not cleared below.
            DrugItem item = (DrugItem)MemberwiseClone();
            item.PropertyChanged = null;
            // Without a new list both objects would share the same DrugDosageModeItem instances,
            // and setting IsChange on one would also set it on the other.
            item.DrugDosageMode = new List<DrugDosageModeItem>();
            foreach (DrugDosageModeItem mode in DrugDosageMode)
            {
                // The copy gets as many mode entries as the source has, not a fixed three.
                item.DrugDosageMode.Add(new DrugDosageModeItem() { IsChange = mode.IsChange });
            }
            return item;
        }
    }

    /// <summary>
    /// 一种用量取法的状态
    /// </summary>
    public class DrugDosageModeItem
    {
        /// <summary>
        /// 该取法下的用量已被修改, 年龄或体重变化时不再重新查询
        /// </summary>
        public bool IsChange { get; set; }
    }
}
