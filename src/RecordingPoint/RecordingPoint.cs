namespace BriraLia.BriraLiaRecordingPoint
{
    /// <summary>
    /// An enumeration value of a parameter and the name the user sees for it.
    /// </summary>
    public class FormatEnumeration
    {
        public FormatEnumeration(string enumValue, string visibleName)
        {
            this.EnumValue = enumValue;
            this.VisibleName = visibleName;
        }

        public string EnumValue { get; }

        public string VisibleName { get; }
    }

    /// <summary>
    /// A report colour: its stored value, its name and its ARGB value as hex text.
    /// </summary>
    public class ColorEnumeration : FormatEnumeration
    {
        public ColorEnumeration(string enumValue, string visibleName, string rgbValue)
            : base(enumValue, visibleName)
        {
            this.RgbValue = rgbValue;
        }

        public string RgbValue { get; }
    }

    /// <summary>
    /// One parameter of a recording point, as read from the group connector; an IO channel also
    /// carries the variable it is mapped to.
    /// </summary>
    public class RecordingPointParameter
    {
        public string Name { get; set; }

        public string ParameterDescription { get; set; }

        public string ParameterType { get; set; }

        public string ParameterValue { get; set; }

        public string VariableRef { get; set; }

        public bool VariableRefValid { get; set; }
    }

    /// <summary>
    /// A recording point of a data recording group.
    /// </summary>
    public class RecordingPoint
    {
        public RecordingPointParameter PointDescriptorInfo { get; set; }

        public RecordingPointParameter PointColorInfo { get; set; }

        public RecordingPointParameter RecordingPointInfo { get; set; }

        public RecordingPointParameter PointEnabledInfo { get; set; }

        public RecordingPointParameter PointFailedInfo { get; set; }
    }

    /// <summary>
    /// A point parameter shown for editing or printing. Each kind of parameter starts at its
    /// constant id, and point i's parameter of that kind is at start id + i.
    /// </summary>
    public class ParameterEditData
    {
        public const int PointCountParameterId = 200002;
        public const int DescriptorParameterId = 201000;
        public const int ReportColorParameterId = 202000;
        public const int OutputFormatTypeParameterId = 203000;
        public const int HourMeterScaleTypeParameterId = 204000;
        public const int ImportantMessageParameterId = 205000;
        public const int HourMeterStartupPostMessageParameterId = 206000;
        public const int HourMeterReadyPostMessageParameterId = 207000;
        public const int DecimalPlacesParameterId = 208000;
        public const int ScaleFactorParameterId = 209000;
        public const int ValueToRecordParameterId = 211000;
        public const int EnabledParameterId = 212000;
        public const int FailedParameterId = 213000;

        public int ParameterStartId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string DataType { get; set; }

        public string DisplayedDataType { get; set; }

        public string Value { get; set; }
    }
}
