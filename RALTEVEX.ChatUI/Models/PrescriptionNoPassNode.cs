/*
 * Defines an XML-serializable tree of reason nodes. The root PrescriptionNoPassConfig holds a list
 * of nodes, and each node can hold its own child list under the same PrescriptionNoPassNodeS
 * element name, so the tree can nest to any depth. Reason and Annotation are stored as XML
 * attributes.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RALTEVEX.ChatUI.Models
{
    /// <summary>
    /// 配置对象
    /// </summary>
    [Serializable, XmlRoot("PrescriptionNoPassConfig")]
    public class PrescriptionNoPassConfig
    {
        [XmlArray("PrescriptionNoPassNodeS")]
        public List<PrescriptionNoPassNode> PrescriptionNoPassNodes { get; set; }
    }

    [Serializable]
    [XmlType(TypeName = "PrescriptionNoPassNode")]
    public class PrescriptionNoPassNode : ObservableObject
    {
        #region 数据成员
        string annotation = "";
        #endregion
        #region 属性
        public int Level { get; set; }//层级
        public int Index { get; set; }//索引

        [XmlAttribute("Reason")]
        public string Reason { get; set; }

        [XmlAttribute("Annotation")]
        public string Annotation
        {
            get => annotation;
            set
            {
                annotation = value;

                // Only Annotation raises PropertyChanged, so bound views update when it is edited,
                // while changes to Reason, Level or Index are not announced.
                RaisePropertyChanged(() => Annotation);
            }
        }
        [XmlArray("PrescriptionNoPassNodeS")]
        public List<PrescriptionNoPassNode> PrescriptionNoPassNodes { get; set; }

        public override string ToString()
        {
            return Reason;
        }
        #endregion
    }
}
