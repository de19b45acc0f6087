/*
 * Builds the clickable overlay elements for the objects of the current layout. LBXData asks the
 * bPAC interface for the cable type and the object list, then wraps each object in an LBXObject
 * whose coordinates are multiplied by the preview scale. For a cable-wrap layout it keeps only the
 * first object. Each LBXObject owns a bordered ObjectLabel and three flags placed from that
 * label's margin and size. Its Pressed property switches the label between a normal look and an
 * enlarged "pushed" look.
 */
using System;
using System.Collections.Generic;
using bPACEx4DORRAVEL;
using System.Windows;
using System.Windows.Controls;

using bpaccable;

namespace JalneLor
{
    class LBXObject
    {
        public ObjectLabel Border;
        public SerialNumberFlag SerialFlag;
        public DBColumnFlag DatabaseFlag;
        public PartnerFlag PartnerFlag;

        /// <summary>
        /// Setting Pressed to its current value does nothing, so each push or release is applied
        /// only once and the size changes cannot pile up.
        /// </summary>
        private bool pressed = false;
        public bool Pressed
        {
            get
            {
                return pressed;
            }
            set
            {
                if (value != pressed)
                {
                    // The getter still returns the old state here, so true means the label is
                    // being released and the push is undone.
                    if (Pressed)    // Release press
                    {
                        Border.Margin = new Thickness(Border.Margin.Left + 2, Border.Margin.Top + 2, 0, 0);

                        // Width is clamped at 0 because WPF throws on a negative Width.
                        if (Border.Width < 4.5)
                            Border.Width = 0;
                        else
                            Border.Width -= 4.5;

                        Border.Height -= 4.5;

                        Border.BorderThickness = Const.THICKNESS_PREVIEW_OBJ_NORMAL;
                        Border.BorderBrush = Const.BRUSH_PREVIEW_OBJ_NORMAL;
                    }
                    else            // Push
                    {
                        // Moves the label 2 up and 2 left and grows it by 4.5, so a 100x20 label
                        // at (10,10) becomes 104.5x24.5 at (8,8).
                        Border.Margin = new Thickness(Border.Margin.Left - 2, Border.Margin.Top - 2, 0, 0);
                        Border.Width += 4.5;
                        Border.Height += 4.5;

                        Border.BorderThickness = Const.THICKNESS_PREVIEW_OBJ_WITH_BORDER;
                        Border.BorderBrush = Const.BRUSH_PREVIEW_OBJ_PRESSED;
                    }
                    pressed = value;
                }
            }
        }

        /// <summary>
        /// The flags are placed after ObjectLabel has applied its minimum height. The serial flag
        /// sits 10 above the label's bottom, which matches its 10-pixel height. The partner flag
        /// ends at the label's right edge.
        /// </summary>
        public LBXObject(IObject obj, int index, double lfPreviewScale)
        {
            Border = new ObjectLabel(obj.X * lfPreviewScale, obj.Y * lfPreviewScale, obj.Width * lfPreviewScale, obj.Height * lfPreviewScale);

            SerialFlag = new SerialNumberFlag(Border.Margin.Left, Border.Margin.Top + Border.Height - 10);
            DatabaseFlag = new DBColumnFlag(Border.Margin.Top);
            PartnerFlag = new PartnerFlag(index, Border.Margin.Left + Border.Width, Border.Margin.Top);
        }
    }

    class LBXData
    {
        List<LBXObject> lbxObjectList;

        public LBXObject this[int index]
        {
            get
            {
                return lbxObjectList[index];
            }
        }

        public int Count
        {
            get
            {
                return lbxObjectList.Count;
            }
        }

        /// <summary>
        /// This public GetEnumerator lets foreach iterate LBXData directly.
        /// </summary>
        public IEnumerator<LBXObject> GetEnumerator()
        {
            return lbxObjectList.GetEnumerator();
        }

        public LBXData(bPACInterface bPAC, double previewScale)
        {
            int mediaID = bPAC.GetCurrentMediaId();
            CableTypeEx cabletype = bPAC.GetCableType();
            lbxObjectList = new List<LBXObject>();

            IList<bpaccable.Object> list = bPAC.GetObjectList();

            if (CableTypeEx.CableWrap != cabletype)
            {
                // The list index is passed on, so the object at position 0 gets the red partner
                // flag.
                for (int index = 0; index < list.Count; index++)
                {
                    LBXObject lbxData = new LBXObject(list[index], index, previewScale);
                    lbxObjectList.Add(lbxData);
                }
            }
            else if (CableTypeEx.CableWrap == cabletype && list.Count > 0)
            {
                LBXObject lbxData = new LBXObject(list[0], 0, previewScale);
                lbxObjectList.Add(lbxData);
            }
        }
    }
}
