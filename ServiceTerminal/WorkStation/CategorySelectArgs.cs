/*
 * Declares the EventArgs subclasses that UI events use to carry their payloads, mostly as public
 * fields the raiser fills in and the handler reads. None of them validate or compute anything;
 * each is a plain data holder.
 */
using System;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;

namespace WorkStation
{
    public class CategorySelectArgs : EventArgs
    {
        public Int64 cateId;
        public long parentId;
        public int type;
        public string catename;
    }

    public class DrugSelectArgs : EventArgs
    {
        private DrugInfo drug;
        public DrugInfo Drug
        {
            get
            {
                return drug;
            }
            set
            {
                drug = value;
            }

        }
    }

    public class PageItemSelectArgs : EventArgs
    {
        public int page;
    }

    public class MenuItemSelectArgs : EventArgs
    {
        public long type;
        public string code;
        public int expand;
        public int parentId;
        public string name;
    }

    public class DiagnosisItemSelectArgs : EventArgs
    {
        public Diagnosis diag;
    }

    public class NavigationItemSelectArgs : EventArgs
    {
        public int id;
        public System.Windows.UIElement controlObject;
    }

    public class NavigationItemCloseArgs : EventArgs
    {
        /// <summary>
        /// Carries the object that raised the close request alongside the element to close; force
        /// is a flag for the handler, and nothing here interprets it.
        /// </summary>
        public object sender;
        public System.Windows.UIElement controlObject;
        public bool force;
    }

    public class INTStatusArgs : EventArgs
    {
        public int status;
        public int type;
    }

    public class RVArgs : EventArgs
    {
        public int data;
        public string content;
    }

    public class ItmeContentArgs : EventArgs
    {
        public int status;
    }

    public class VisitEvent : EventArgs
    {
        public DoctorVisit visit;
    }

    public class ArticleEventArgs : EventArgs
    {
        public ArticleVo article;
    }

    public class SymptonDrugEventArgs : EventArgs
    {
        public DBDrugInfo drug;
    }

    /// <summary>
    /// Generic holder for any payload; AddUser's EditSuccessEvent puts the edited PhoneUser in
    /// data, so handlers must cast it back.
    /// </summary>
    public class CommonEvent : EventArgs
    {
        public object data;
    }
}
