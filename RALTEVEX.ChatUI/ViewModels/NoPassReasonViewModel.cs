/*
 * Loads a tree of prescription rejection reasons from an XML file once, and numbers each node by
 * position and depth. It records the last node the user picked at each level. Picking a
 * first-level node shows its children as second-level choices and enables submit. Submitting joins
 * the first-level reason with the second-level text, sends the result through the messenger and
 * resets the selection for the next use.
 */
using RALTEVEX.ChatUI.Models;
using RALTEVEX.Log;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class NoPassReasonViewModel : ViewModelBase
    {
        /// <summary>
        /// Set to true only by picking a first-level node, and set back to false by Init. OnSubmit
        /// reads the field directly.
        /// </summary>
        private bool canSubmit;

        public bool CanSubmit
        {
            get { return canSubmit; }
            set
            {
                canSubmit = value;
                this.RaisePropertyChanged(() => this.CanSubmit);
            }
        }
        private PrescriptionNoPassConfig noPassReasons;

        public PrescriptionNoPassConfig NoPassReasons
        {
            get { return noPassReasons; }
            set
            {
                noPassReasons = value;
                this.RaisePropertyChanged(() => this.NoPassReasons);
            }
        }
        /// <summary>
        /// The last picked node for each level, keyed by the Level that InitIndex assigned. Picking
        /// again at the same level replaces the entry.
        /// </summary>
        private Dictionary<int, PrescriptionNoPassNode> levelNodes;

        public Dictionary<int, PrescriptionNoPassNode> LevelNodes
        {
            get { return levelNodes; }
            set
            {
                levelNodes = value;
                this.RaisePropertyChanged(() => this.LevelNodes);
            }
        }
        private string secondLevelReason;

        public string SecondLevelReason
        {
            get { return secondLevelReason; }
            set
            {
                secondLevelReason = value;
                this.RaisePropertyChanged(() => this.SecondLevelReason);
            }
        }
        private ObservableCollection<PrescriptionNoPassNode> secondLevelReasons;

        public ObservableCollection<PrescriptionNoPassNode> SecondLevelReasons
        {
            get { return secondLevelReasons; }
            set
            {
                secondLevelReasons = value;
                this.RaisePropertyChanged(() => this.SecondLevelReasons);
            }
        }

        public RelayCommand LoadCommand { get; private set; }
        public RelayCommand<PrescriptionNoPassNode> SelectCommand { get; private set; }
        public RelayCommand<string> RemarksSelectCommand { get; private set; }
        public RelayCommand SubmitCommand { get; private set; }

        /// <summary>
        /// Any exception, including one from loading the XML in Init, is logged and not rethrown,
        /// so the view model can be left partly set up.
        /// </summary>
        public NoPassReasonViewModel()
        {
            try
            {
                LevelNodes = new Dictionary<int, PrescriptionNoPassNode>();
                LoadCommand = new RelayCommand(Load);
                SelectCommand = new RelayCommand<PrescriptionNoPassNode>(OnSelect);
                RemarksSelectCommand = new RelayCommand<string>(OnRemarksSelect);
                SubmitCommand = new RelayCommand(OnSubmit);

                Init();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("NoPassReasonViewModel NoPassReasonViewModel()", ex);
            }
        }

        /// <summary>
        /// Walks the tree depth first and numbers siblings from 1 within each list. For example,
        /// two top nodes get Index 1 and 2 at Level 1, and each one's children restart at 1 with
        /// Level 2. Null or empty lists are skipped.
        /// </summary>
        public void InitIndex(IEnumerable<PrescriptionNoPassNode> items, int level)
        {
            try
            {
                if (items != null && items.Count() > 0)
                {
                    int i = 0;
                    foreach (var item in items)
                    {
                        i++;
                        item.Index = i;
                        item.Level = level;
                        InitIndex(item?.PrescriptionNoPassNodes, level + 1);
                    }
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("ChooseReasonVM InitIndex()", ex);
            }
        }

        public void Load()
        {
            Init();
        }
        /// <summary>
        /// The XML is read only while no top-level nodes are loaded, so later calls only reset the
        /// selection. The file path is the base directory plus the relative config path.
        /// </summary>
        public void Init()
        {


            if (NoPassReasons?.PrescriptionNoPassNodes == null || noPassReasons.PrescriptionNoPassNodes.Count <= 0)
            {
                string configFilePath = AppDirectory.GetBaseDir(true);
                // 200 is only the initial capacity; the builder grows if the path is longer.
                StringBuilder strBuilder =
                        new StringBuilder(configFilePath, 200);
                strBuilder.Append(@"Config\Data\PrescriptionNoPassReasons.xml");
                configFilePath = strBuilder.ToString();
                NoPassReasons = XmlConvert.DeserializeFromXml<PrescriptionNoPassConfig>(configFilePath);
                InitIndex(NoPassReasons?.PrescriptionNoPassNodes, 1);
            }
            LevelNodes.Clear();
            SecondLevelReasons = null;
            CanSubmit = false;
            SecondLevelReason = null;
        }

        /// <summary>
        /// Picking a first-level node replaces the second-level choices, clears the second-level
        /// text and enables submit. Nodes at other levels are only recorded.
        /// </summary>
        public void OnSelect(PrescriptionNoPassNode node)
        {
            if (node != null)
            {

                if (!LevelNodes.ContainsKey(node.Level))
                {
                    LevelNodes.Add(node.Level, node);
                }
                else
                {
                    LevelNodes[node.Level] = node;
                }
                if (node.Level == 1)
                {
                    if (node.PrescriptionNoPassNodes != null && node.PrescriptionNoPassNodes.Count > 0)
                    {
                        SecondLevelReasons = new ObservableCollection<PrescriptionNoPassNode>(node.PrescriptionNoPassNodes);
                    }
                    else
                    {
                        SecondLevelReasons = null;
                    }
                    SecondLevelReason = null;
                    CanSubmit = true;
                }
            }
        }

        /// <summary>
        /// The chosen text becomes the part after the colon in the submitted reason.
        /// </summary>
        public void OnRemarksSelect(string remark)
        {
            SecondLevelReason = remark;
        }

        /// <summary>
        /// For example, first-level reason "A" with second-level text "B" sends "A:B"; with no
        /// second-level text, "A" alone is sent. After sending, Init clears the selection. If
        /// submit is not enabled, a notice is shown instead.
        /// </summary>
        public void OnSubmit()
        {
            try
            {
                if (canSubmit)
                {
                    PrescriptionNoPassNode res = new PrescriptionNoPassNode();
                    if (LevelNodes.ContainsKey(1) && LevelNodes[1] != null)
                    {
                        res.Reason = LevelNodes[1].Reason;


                        if (!string.IsNullOrEmpty(SecondLevelReason))
                        {
                            res.Reason = res.Reason + ":" + SecondLevelReason;
                        }
                        Messenger.Default.Send(res, "ChooseNoPassReasonSuccess");
                        Init();
                    }
                    else
                    {
                        // Reached only when submit is enabled but no first-level node is recorded.
                        // In that case the choice is logged and nothing is sent.
                        PelveNo.Instance.WriteLog("NoPassReasonViewModel OnSubmit (LevelNodes.ContainsKey(1) && LevelNodes[1] != null)==false", PelveNoTypeEnum.None);
                    }

                }
                else
                {
                    Messenger.Default.Send("未选择“不通过原因”", "ShowNotice");
                }


            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("NoPassReasonViewModel OnSubmit", ex);
            }
        }
    }
}
