/*
 * Holds the column a combo box binds to the selected label object, keeping the column name and
 * index and raising PropertyChanged with the property name whenever either is set.
 * SelectedChangedAction applies the current choice to that object's entry in
 * Static.DatabaseBind.ObjectBindInfo. Index 0 clears the binding and refreshes the preview. A
 * positive index stores the column name, then loads that column's value for the current record
 * into the selected text object. A one-time path can restore iColumn4SameName instead.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace JalneLor
{
    public class BindingColumns :INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string bindingColumn;
        public string BindingColumn
        {
            get
            {
                return this.bindingColumn;
            }
            set
            {
                this.bindingColumn = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("BindingColumn"));
                }
            }
        }

        private int bindingIndex;
        public int BindingIndex
        {
            get
            {
                return this.bindingIndex;
            }
            set
            {
                this.bindingIndex = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("BindingIndex"));
                }
            }
        }

        public ObservableCollection<string> Columns { get; set; }
        private MainWindow Win
        {
            get
            {
                return Static.MainWindow;
            }
        }

        /// <summary>
        /// Index restored by SelectedChangedAction when bIsSelectedAction is false and the index
        /// has dropped to 0; any negative value turns the restore off.
        /// </summary>
        public int iColumn4SameName = -1;

        /// <summary>
        /// Reset to true by every SelectedChangedAction call except the restore path, which returns
        /// early and leaves it false.
        /// </summary>
        public bool bIsSelectedAction = true;

        public BindingColumns()
        {
            this.Columns = new ObservableCollection<string>();
        }

        public void SelectedChangedAction() 
        {
            // Example: bIsSelectedAction false, BindingIndex 0, iColumn4SameName 3 gives
            // BindingIndex 3 and returns, leaving ObjectBindInfo untouched.
            if ( !this.bIsSelectedAction && this.BindingIndex == 0 && this.iColumn4SameName >= 0) 
            {
                this.BindingIndex = this.iColumn4SameName;
                return;
            }

            // A negative index is clamped to 0 and leaves the binding info alone on this call.
            if ( this.BindingIndex < 0 )
                this.BindingIndex = 0;
            else if ( this.BindingIndex == 0 )
            {
                // Index 0 means no column: the entry is cleared and the preview refreshed only if
                // it was not already empty.
                if (! Static.DatabaseBind.ObjectBindInfo[Static.bPAC.GetSelectedObjectIndex()].Equals(string.Empty))
                {
                    Static.DatabaseBind.ObjectBindInfo[Static.bPAC.GetSelectedObjectIndex()] = string.Empty;
                    Win.UpdatePreviewData();
                }
            }
            else if (this.BindingIndex > 0 && !Static.DatabaseBind.ObjectBindInfo[Static.bPAC.GetSelectedObjectIndex()].Equals(this.BindingColumn))
            {
                // Reached only when the column differs from the stored one, so reselecting the
                // same column does nothing.
                Static.DatabaseBind.ObjectBindInfo[Static.bPAC.GetSelectedObjectIndex()] = this.BindingColumn;
                int iCurRecord = Static.DatabaseBind.GetCurRecord();
                string sColumnName = Static.DatabaseBind.ObjectBindInfo[Static.bPAC.GetSelectedObjectIndex()];
                // Reads the newly bound column's value from the record the database binding
                // currently points at.
                string sNewContent = Static.DatabaseBind.GetDataBaseData(iCurRecord, sColumnName);
                int iTxtObjectId = Win.i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.SelectedTextObject;
                Win.i_ctrlTextSetting.i_ctrlSerialNumber.SerialNumberMgr.SetTextObjectContentByIndex(iTxtObjectId, sNewContent, true, true, false);
                //在此处刷新预览图显示，确保修改条码绑定数据两次绑定同样字段能刷新预览图
                Static.bPAC.SetUpdatePreviewFlag();
            }
            
            bIsSelectedAction = true;
        }
    }
}
