/*
 * Builds the view-model tree for a data-driven screen. AppVM holds the current FormVM, which holds
 * SegmentModels, each carrying an MWVM list of rows. MWVMGenerator fills that row list with Moq
 * mocks of IlistItemDefinition. Each row's Type code is later read by CTRowDataSelector to pick
 * its template.
 */
using Moq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CylaLia.Client.Net.ViewModels
{
    /// <summary>
    /// A bridge that reads and writes named values through GetValue and SetValue, and reports
    /// changes through a callback taking the bridge, a string and an object.
    /// </summary>
    public interface IDataBrige
    {
        public string Value1TypeOfData { get; set; }
        public string Value1BinfingPath { get; set; }

        public Action<IDataBrige, string, object> OnDataModelValueChanged { get; set; }


        public object GetValue(string fieldName);
        public object SetValue(string ValueName, object value);
    }

    /// <summary>
    /// One list row; the "LL" and "TL" Type codes drive CTRowDataSelector, and Value1 to Value4
    /// hold the row's displayed values.
    /// </summary>
    public interface IlistItemDefinition
    {

        public string Type { get; set; }
        public IDataBrige DataModel { get; set; }
        public object Value1 { get; set; }
        public object Value2 { get; set; }
        public object Value3 { get; set; }
        public object Value4 { get; set; }
        public ICommand Click { get; set; }
    }

    public class MWVMGenerator
    {
        /// <summary>
        /// The result is always the fixed four-row list built by MoqGetList.
        /// </summary>
        public MWVM GetListModelFromWorflows(IOrderedEnumerable<CylaLia.Client.Net.UI.AppDescription.Item> items)
        {
            return MoqGetList();
        }
        MWVM MoqGetList()
        {
            // Each mock is a default loose Moq mock, so only Type, Value1 and Value2 return
            // values. Every other member returns null, and assigning to any property is not
            // retained.
            MWVM list = new MWVM();
            list.Rows = new List<IlistItemDefinition>();
            // This "TL" row maps to LabelTextBox; the three "LL" rows that follow map to
            // TwoLabels.
            var item1x = new Mock<IlistItemDefinition>();
            item1x.Setup(p => p.Type).Returns("TL");
            item1x.Setup(p => p.Value1).Returns("Value1x1");
            item1x.Setup(p => p.Value2).Returns("Value1x2");

            list.Rows.Add(item1x.Object);


            var item2x = new Mock<IlistItemDefinition>();
            item2x.Setup(p => p.Type).Returns("LL");
            item2x.Setup(p => p.Value1).Returns("Value2x1");
            item2x.Setup(p => p.Value2).Returns("Value2x2");

            list.Rows.Add(item2x.Object);

            var item3x = new Mock<IlistItemDefinition>();
            item3x.Setup(p => p.Type).Returns("LL");
            item3x.Setup(p => p.Value1).Returns("Value3x1");
            item3x.Setup(p => p.Value2).Returns("Value3x2");

            list.Rows.Add(item3x.Object);

            var item4x = new Mock<IlistItemDefinition>();
            item4x.Setup(p => p.Type).Returns("LL");
            item4x.Setup(p => p.Value1).Returns("Value4x1");
            item4x.Setup(p => p.Value2).Returns("Value4x2");
            list.Rows.Add(item4x.Object);

            return list;


        }

    }


    public class MWVM
    {
        public IList<IlistItemDefinition> Rows { get; set; }
    }

    /// <summary>
    /// Type "ST" or "HL" picks the panel template in CTSegmentDataSelector.
    /// </summary>
    public class SegmentModel
    {
        public MWVM mWVM { get; set; }
        public string Type;
    }





    public class BarcodeModel
    {



    }



    public class FormVM
    {
        public BarcodeModel barcodeModel;
        public List<SegmentModel> SegmentModels;
        public AppVM appVM;
    }
    public class AppVM
    {
        public string Title { get; set; }
        public WeightModel WeightModel { get; set; }

        public GlobalActionModel GlobalActionModel { get; set; }

        public FormVM CurrentForm { get; set; }
    }

    public class WeightModel
    {

    }

    /// <summary>
    /// Two visibility flags, held as public fields.
    /// </summary>
    public class GlobalActionModel
    {
        public bool BottomBarVisible;
        public bool ToolTipBarVisible;
    }






}
