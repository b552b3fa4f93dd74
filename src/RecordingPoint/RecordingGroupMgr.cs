/*
 * Keeps the recording points of one data recording group as numbered parameters on one connector,
 * reached through the editor frame, and mirrors them in a cached list of RecordingPoint objects.
 * Each kind of point parameter sits at its start id plus the point's index, and a count parameter
 * says how many slots are in use. Reading the list parses that count, copies each point's five
 * parameters and checks their variable references against the host's language model. Edits write
 * the connector parameter first, then either patch the cached point or clear the cache so that the
 * next PointList read rebuilds it. Adding and removing points both reset a slot and then set the
 * count, which clears the cache.
 */
namespace BriraLia.BriraLiaRecordingPoint
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;

    using _3S.CoDeSys.Core;
    using _3S.CoDeSys.Core.LanguageModel;
    using _3S.CoDeSys.DeviceEditor;
    using _3S.CoDeSys.DeviceObject;

    /// <summary>
    /// The recording points of one data recording group, kept in the group connector's
    /// parameters. The editor has no Save: every change is written into the connector at once.
    /// </summary>
    public class RecordingGroupMgr
    {
        /// <summary>
        /// Bounds the search for a free default name in AddRecordingPoint: 127 candidate slots,
        /// with indices wrapped by modulo.
        /// </summary>
        private const int MaxPoints = 127;

        /// <summary>
        /// The kinds of parameter shown in the details panel and the printout, in their order.
        /// </summary>
        private static readonly int[] EditParameterIds =
        {
            ParameterEditData.ReportColorParameterId,
            ParameterEditData.OutputFormatTypeParameterId,
            ParameterEditData.HourMeterScaleTypeParameterId,
            ParameterEditData.DecimalPlacesParameterId,
            ParameterEditData.ScaleFactorParameterId,
            ParameterEditData.ImportantMessageParameterId,
            ParameterEditData.HourMeterStartupPostMessageParameterId,
            ParameterEditData.HourMeterReadyPostMessageParameterId
        };

        /// <summary>
        /// Every kind of parameter that a point owns.
        /// </summary>
        private static readonly int[] PointParameterIds = EditParameterIds.Concat(new[]
        {
            ParameterEditData.DescriptorParameterId,
            ParameterEditData.ValueToRecordParameterId,
            ParameterEditData.EnabledParameterId,
            ParameterEditData.FailedParameterId
        }).ToArray();

        /// <summary>
        /// Every parameter access fetches the connector again through the frame, so the only state
        /// held here is the cached point list.
        /// </summary>
        private readonly IConnectorEditorFrame frame;

        private readonly int connectorId;

        /// <summary>
        /// Null means the list must be read from the connector again; SetPointCount sets it back to
        /// null after each add or remove.
        /// </summary>
        private ReadOnlyCollection<RecordingPoint> points;

        /// <summary>
        /// Nothing is read here; the connector is first touched when a property or method needs a
        /// parameter.
        /// </summary>
        public RecordingGroupMgr(IConnectorEditorFrame frame, int connectorId)
        {
            this.frame = frame;
            this.connectorId = connectorId;
        }

        /// <summary>
        /// Raised when the manager itself changes what the details panel shows.
        /// </summary>
        public event EventHandler RefreshRequired;

        /// <summary>
        /// The report colours; RgbValue carries the alpha byte, as Color.FromArgb(int) expects.
        /// </summary>
        public static ReadOnlyCollection<ColorEnumeration> ColorTypes { get; } = new ReadOnlyCollection<ColorEnumeration>(new[]
        {
            new ColorEnumeration("0", "Black", "FF000000"),
            new ColorEnumeration("1", "Red", "FFFF0000"),
            new ColorEnumeration("2", "Green", "FF008000"),
            new ColorEnumeration("3", "Blue", "FF0000FF"),
            new ColorEnumeration("4", "Yellow", "FFFFD700"),
            new ColorEnumeration("5", "Magenta", "FFFF00FF"),
            new ColorEnumeration("6", "Cyan", "FF00CED1"),
            new ColorEnumeration("7", "Orange", "FFFF8C00"),
            new ColorEnumeration("8", "Purple", "FF800080"),
            new ColorEnumeration("9", "Brown", "FF8B4513"),
            new ColorEnumeration("10", "Grey", "FF808080"),
            new ColorEnumeration("11", "Olive", "FF808000"),
            new ColorEnumeration("12", "Navy", "FF000080"),
            new ColorEnumeration("13", "Maroon", "FF800000"),
            new ColorEnumeration("14", "Teal", "FF008080"),
            new ColorEnumeration("15", "Pink", "FFFF69B4")
        });

        /// <summary>
        /// Gets or sets a value indicating whether the libraries have loaded, so that references
        /// into them can be checked.
        /// </summary>
        public bool LibrariesLoaded { get; set; }

        /// <summary>
        /// Built again on each call from point 0's parameter of that kind, so every point is shown
        /// the first point's enumeration.
        /// </summary>
        public ReadOnlyCollection<FormatEnumeration> FormatTypes => this.EnumerationOf(ParameterEditData.OutputFormatTypeParameterId);

        public ReadOnlyCollection<FormatEnumeration> ScaleTypes => this.EnumerationOf(ParameterEditData.HourMeterScaleTypeParameterId);

        /// <summary>
        /// The points, read from the connector when first asked for; a missing connector or
        /// parameter throws here.
        /// </summary>
        public ReadOnlyCollection<RecordingPoint> PointList => this.points ?? (this.points = this.ReadPoints());

        /// <summary>
        /// For example, with 3 points the new point takes index 3 and the count becomes 4.
        /// </summary>
        public void AddRecordingPoint(string name)
        {
            var count = this.PointList.Count;
            // The slot is reset before use, so values and mappings already held in that slot don't
            // carry over to the new point.
            this.ResetPoint(count);
            if (string.IsNullOrEmpty(name))
            {
                // The first default name of the description, from the new index on, that no point
                // has yet.
                var names = this.PointList.Select(point => Unquote(point.PointDescriptorInfo.ParameterValue)).ToList();
                // With count 3 this tries the descriptor defaults at indices 3, 4, … 126, then 0,
                // 1, 2, and takes the first that no point uses; if all 127 are taken, First throws
                // InvalidOperationException.
                name = Enumerable.Range(0, MaxPoints)
                    .Select(offset => Unquote(this.GetParameter(ParameterEditData.DescriptorParameterId, (count + offset) % MaxPoints).DefaultValue))
                    .First(candidate => !names.Contains(candidate));
            }

            // Names are stored quoted: Pump is written as "Pump" with its quotes.
            this.GetParameter(ParameterEditData.DescriptorParameterId, count).Value = Quote(name);
            // The count is written last; it clears the cache, so the next PointList read includes
            // the new point.
            this.SetPointCount(count + 1);
        }

        /// <summary>
        /// Removes a point; the later points move up one place.
        /// </summary>
        public void RemoveRecordingPoint(int index)
        {
            var count = this.PointList.Count;
            // With 4 points, removing index 1 copies 2 to 1 and 3 to 2, then resets slot 3 and
            // sets the count to 3; removing the last point skips the loop. Both value and mapping
            // move for every kind a point owns.
            for (var i = index; i < count - 1; i++)
            {
                foreach (var id in PointParameterIds)
                {
                    var target = this.GetParameter(id, i);
                    var source = this.GetParameter(id, i + 1);
                    target.Value = source.Value;
                    target.Mapping = source.Mapping;
                }
            }

            this.ResetPoint(count - 1);
            this.SetPointCount(count - 1);
        }

        public void UpdatePointName(int index, string name)
        {
            // The connector and the cached point get the same quoted text, so the list stays in
            // step without a reread; this is the only method here that raises RefreshRequired.
            var value = Quote(name);
            this.GetParameter(ParameterEditData.DescriptorParameterId, index).Value = value;
            this.PointList[index].PointDescriptorInfo.ParameterValue = value;
            this.RefreshRequired?.Invoke(this, EventArgs.Empty);
        }

        public void UpdatePointParameterValue(int index, ParameterEditData parameterEditData)
        {
            // The value is stored as given, with no quoting; of the details-panel parameters only
            // the colour is mirrored in the cached point, which holds no other of them.
            this.GetParameter(parameterEditData.ParameterStartId, index).Value = parameterEditData.Value;
            if (parameterEditData.ParameterStartId == ParameterEditData.ReportColorParameterId)
            {
                this.PointList[index].PointColorInfo.ParameterValue = parameterEditData.Value;
            }
        }

        /// <summary>
        /// The point's parameters for the details panel or the printout: editing gives the stored
        /// values, otherwise they come as a reader sees them (names of enumerations and colours,
        /// texts without their quotes).
        /// </summary>
        public Collection<ParameterEditData> GetParameterEditList(int index, bool forEditing)
        {
            var list = new Collection<ParameterEditData>();
            foreach (var id in EditParameterIds)
            {
                var parameter = this.GetParameter(id, index);
                // The colour uses the fixed ColorTypes table; every other kind uses its
                // enumeration on point 0, which is empty for a parameter without one, so that
                // parameter keeps its own data type and is shown unquoted.
                IReadOnlyList<FormatEnumeration> names = id == ParameterEditData.ReportColorParameterId ? ColorTypes : this.EnumerationOf(id);
                // For example, a colour value of "2" reads as Green, or as "2" when editing; a
                // value that matches no entry falls back to its text without quotes, so "Hello" in
                // quotes reads as Hello.
                var visibleName = names.Where(type => type.EnumValue == parameter.Value).Select(type => type.VisibleName).FirstOrDefault();
                list.Add(new ParameterEditData
                {
                    ParameterStartId = id,
                    Name = parameter.Name,
                    Description = parameter.Description,
                    DataType = parameter.DataType,
                    DisplayedDataType = names.Count > 0 ? "ENUM" : parameter.DataType,
                    Value = forEditing ? parameter.Value : visibleName ?? Unquote(parameter.Value)
                });
            }

            return list;
        }

        public void SetRecordingPointMappingRef(int index, string variableRef)
        {
            this.SetMapping(ParameterEditData.ValueToRecordParameterId, index, variableRef);
        }

        public void SetEnabledMappingRef(int index, string variableRef)
        {
            this.SetMapping(ParameterEditData.EnabledParameterId, index, variableRef);
        }

        public void SetFailedMappingRef(int index, string variableRef)
        {
            this.SetMapping(ParameterEditData.FailedParameterId, index, variableRef);
        }

        /// <summary>
        /// Removing writes an empty mapping; for the value to record that leaves the point invalid,
        /// while an empty Enabled or Failed reference counts as valid.
        /// </summary>
        public void RemoveRecordingPointMappingRef(int index)
        {
            this.SetMapping(ParameterEditData.ValueToRecordParameterId, index, string.Empty);
        }

        public void RemoveEnabledMappingRef(int index)
        {
            this.SetMapping(ParameterEditData.EnabledParameterId, index, string.Empty);
        }

        public void RemoveFailedMappingRef(int index)
        {
            this.SetMapping(ParameterEditData.FailedParameterId, index, string.Empty);
        }

        /// <summary>
        /// Gets a value indicating whether the host's language model knows the variable.
        /// </summary>
        public bool VariableRefExists(string variableRef)
        {
            // Looks the reference up by its full name in the language model, for example
            // Application.PLC_PRG.rTemperature.
            return SystemInstances.LanguageModelMgr.FindVariable(variableRef) != null;
        }

        public bool IsVariableBoolean(string variableRef)
        {
            var variable = SystemInstances.LanguageModelMgr.FindVariable(variableRef);
            // The type is compared without regard to case, and an unknown variable is never
            // boolean.
            return variable != null && string.Equals(variable.Type, "BOOL", StringComparison.OrdinalIgnoreCase);
        }

        public bool ValidateVariableRef(string variableRef)
        {
            // Blank or whitespace-only references fail before any lookup.
            return !string.IsNullOrWhiteSpace(variableRef) && this.VariableRefExists(variableRef);
        }

        /// <summary>
        /// Checks every point's references against the language model again.
        /// </summary>
        public void RefreshRecordingPointVariableRefs()
        {
            // Uses the references already in the cached points and doesn't read the connector
            // again.
            foreach (var point in this.PointList)
            {
                this.CheckVariableRefs(point);
            }
        }

        /// <summary>
        /// Checks the cached reference again, so the point's type follows a variable that has since
        /// been declared or removed.
        /// </summary>
        public void ReconcileMappedDataTypeAgainstVariableRef(int index)
        {
            var point = this.PointList[index];
            this.UpdateParamInfoForRecordingPointMappingRef(point.RecordingPointInfo.VariableRef, point);
        }

        /// <summary>
        /// The value to record takes the type of the variable it is mapped to, or the channel's
        /// own type while the variable is unknown; it must be mapped to be valid.
        /// </summary>
        public void UpdateParamInfoForRecordingPointMappingRef(string variableRef, RecordingPoint recordingPoint)
        {
            // For example, a point mapped to rTemperature, declared REAL, gets type REAL; while
            // the variable is unknown it takes the data type of point 0's value-to-record
            // parameter.
            var variable = SystemInstances.LanguageModelMgr.FindVariable(variableRef);
            recordingPoint.RecordingPointInfo.ParameterType = variable != null
                ? variable.Type
                : this.GetParameter(ParameterEditData.ValueToRecordParameterId, 0).DataType;
            recordingPoint.RecordingPointInfo.VariableRefValid = this.ValidateVariableRef(variableRef);
        }

        /// <summary>
        /// Lets the user pick a variable in the host's variable browser; null when cancelled.
        /// </summary>
        public string BrowseForVariableRef(UserControl owner)
        {
            // Hands the owner control to the host's browser and returns its answer unchanged.
            return VariableBrowser.Browse(owner);
        }

        private static string Quote(string text)
        {
            // For example, Pump becomes "Pump" with quotes.
            return string.Format(CultureInfo.InvariantCulture, "\"{0}\"", text);
        }

        private static string Unquote(string text)
        {
            // Every quote character becomes a space and only the ends are trimmed, so a quote
            // inside the text leaves a space there.
            return text.Replace('"', ' ').Trim();
        }

        private IParameter GetParameter(int startId, int index)
        {
            // The id is start id plus index: point 2's descriptor is 201000 + 2 = 201002.
            return this.frame.GetConnector(this.connectorId, true).HostParameterSet.GetParameter(startId + index);
        }

        private ReadOnlyCollection<FormatEnumeration> EnumerationOf(int startId)
        {
            return this.GetParameter(startId, 0).EnumerationValues
                .Select(value => new FormatEnumeration(value.Value, value.VisibleName)).ToList().AsReadOnly();
        }

        /// <summary>
        /// An empty Enabled or Failed reference is valid: the channel keeps its default.
        /// </summary>
        private bool IsOptionalRefValid(string variableRef)
        {
            // Whitespace-only text is neither null nor empty, so it goes to ValidateVariableRef
            // and is invalid.
            return string.IsNullOrEmpty(variableRef) || this.ValidateVariableRef(variableRef);
        }

        private void CheckVariableRefs(RecordingPoint point)
        {
            // The value to record must be mapped to a known variable, while Enabled and Failed may
            // be left empty.
            this.UpdateParamInfoForRecordingPointMappingRef(point.RecordingPointInfo.VariableRef, point);
            point.PointEnabledInfo.VariableRefValid = this.IsOptionalRefValid(point.PointEnabledInfo.VariableRef);
            point.PointFailedInfo.VariableRefValid = this.IsOptionalRefValid(point.PointFailedInfo.VariableRef);
        }

        private void SetMapping(int startId, int index, string variableRef)
        {
            // The connector is written before the cached point, so the stored mapping changes even
            // if the index lookup in the list then throws.
            this.GetParameter(startId, index).Mapping = variableRef;
            var point = this.PointList[index];
            // The six public setters pass only the three channel ids; the default branch handles
            // Failed.
            switch (startId)
            {
                case ParameterEditData.ValueToRecordParameterId:
                    point.RecordingPointInfo.VariableRef = variableRef;
                    this.UpdateParamInfoForRecordingPointMappingRef(variableRef, point);
                    break;
                case ParameterEditData.EnabledParameterId:
                    point.PointEnabledInfo.VariableRef = variableRef;
                    point.PointEnabledInfo.VariableRefValid = this.IsOptionalRefValid(variableRef);
                    break;
                default:
                    point.PointFailedInfo.VariableRef = variableRef;
                    point.PointFailedInfo.VariableRefValid = this.IsOptionalRefValid(variableRef);
                    break;
            }
        }

        private void ResetPoint(int index)
        {
            // Every kind a point owns goes back to its description default with no mapping; the
            // count parameter is untouched.
            foreach (var parameter in PointParameterIds.Select(id => this.GetParameter(id, index)))
            {
                parameter.Value = parameter.DefaultValue;
                parameter.Mapping = string.Empty;
            }
        }

        private void SetPointCount(int count)
        {
            // Written with the invariant culture so that ReadPoints can parse it back the same
            // way.
            this.GetParameter(ParameterEditData.PointCountParameterId, 0).Value = count.ToString(CultureInfo.InvariantCulture);
            // Dropping the cache is what makes an add or remove visible through PointList.
            this.points = null;
        }

        private ReadOnlyCollection<RecordingPoint> ReadPoints()
        {
            // A count of 0 gives an empty list; text that isn't an integer makes int.Parse throw.
            var count = int.Parse(this.GetParameter(ParameterEditData.PointCountParameterId, 0).Value, CultureInfo.InvariantCulture);
            var list = new List<RecordingPoint>();
            for (var i = 0; i < count; i++)
            {
                var point = new RecordingPoint
                {
                    PointDescriptorInfo = this.ReadParameter(ParameterEditData.DescriptorParameterId, i),
                    PointColorInfo = this.ReadParameter(ParameterEditData.ReportColorParameterId, i),
                    RecordingPointInfo = this.ReadParameter(ParameterEditData.ValueToRecordParameterId, i),
                    PointEnabledInfo = this.ReadParameter(ParameterEditData.EnabledParameterId, i),
                    PointFailedInfo = this.ReadParameter(ParameterEditData.FailedParameterId, i)
                };
                // Validity is worked out while reading, so every point in the list carries checked
                // references.
                this.CheckVariableRefs(point);
                list.Add(point);
            }

            return list.AsReadOnly();
        }

        /// <summary>
        /// The mapping becomes the reference, and VariableRefValid stays false until
        /// CheckVariableRefs sets it.
        /// </summary>
        private RecordingPointParameter ReadParameter(int startId, int index)
        {
            var parameter = this.GetParameter(startId, index);
            return new RecordingPointParameter
            {
                Name = parameter.Name,
                ParameterDescription = parameter.Description,
                ParameterType = parameter.DataType,
                ParameterValue = parameter.Value,
                VariableRef = parameter.Mapping
            };
        }
    }
}
