using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys;
using _3S.CoDeSys.Core.Printing;
using BriraLia.BriraLiaRecordingPoint;

namespace BriraLia.CalveBex
{
	#region PrintPainter

	/// <summary>
	/// IPrintPainterEx for recording group printing
	/// </summary>
	public class PrintPainter : IPrintPainterEx
	{
		#region constant fields
		/// <summary>
		/// font family
		/// </summary>
		private const string FontFamily = "Microsoft Sans Serif";

		/// <summary>
		/// font size
		/// </summary>
		private const float FontSize = 8.0F;

		/// <summary>
		/// number of IO mapping parameters per recording point
		/// </summary>
		private const int NumberOfMappingParameters = 3;

		/// <summary>
		/// rows on page heading
		/// </summary>
		private const int NumberOfHeaderRows = 3;

		/// <summary>
		/// X offsets of configuration columns
		/// </summary>
		private readonly int[] configColumnOffsets =
		{
			0, 
			330,
			170,
			520
		};

		/// <summary>
		/// configuration column headers
		/// </summary>
		private readonly string[] configColumnHeaders =
		{
			Properties.Resources.Name, 
			Properties.Resources.Type, 
			Properties.Resources.Value,
			Properties.Resources.Description
		};

		/// <summary>
		/// X offsets of IO mapping columns
		/// </summary>
		private readonly int[] mappingColumnOffsets =
		{
			0, 
			330,
			170,
			520
		};

		/// <summary>
		/// IO mapping column headers
		/// </summary>
		private readonly string[] mappingColumnHeaders =
		{
			Properties.Resources.Name, 
			Properties.Resources.Type, 
			Properties.Resources.Mapping, 
			Properties.Resources.Description
		};
		#endregion constant fields
		#region fields
		/// <summary>
		/// Recording Group
		/// </summary>
		private readonly RecordingGroupMgr recordingGroupMgr;

		/// <summary>
		/// denotes if IO mapping section was not printed due to lack of space on previous page
		/// </summary>
		private bool resumeIoMapping;

		/// <summary>
		/// index of the next parameter to print
		/// </summary>
		private int currentParameterIndex;

		/// <summary>
		/// index of the next recording point to print
		/// </summary>
		private int currentPointIndex;

		/// <summary>
		/// height of a printed row
		/// </summary>
		private int rowHeight;
		#endregion fields
		#region constructors
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="theRecordingGroupMgr">RecordingGroupMgr</param>
		public PrintPainter(RecordingGroupMgr theRecordingGroupMgr)
		{
			this.recordingGroupMgr = theRecordingGroupMgr;
		}

		#endregion constructors
		#region IPrintPainterEx implementation
		/// <summary>
		/// print page
		/// </summary>
		/// <param name="ctx">IPrintContext</param>
		/// <param name="nConsumedHeight">out parameter returning consumed height</param>
		/// <returns>false when last page was printed</returns>
		public bool PrintPage(IPrintContext ctx, out int nConsumedHeight)
		{
			// Each call prints one page and resumes from currentPointIndex, currentParameterIndex
			// and resumeIoMapping, which the previous call left behind. Printing counts as
			// complete once the last point's IO mapping section has printed in full, or at once
			// when there is no point. Every early break leaves this false, so another page is
			// requested.
			bool isPrintingCompleted = this.recordingGroupMgr.PointList.Count == 0;
			nConsumedHeight = 0;

			// determine row height
			using Font font = new Font(FontFamily, FontSize, FontStyle.Bold);
			// Row height is two and a half font heights plus one pixel, in integer arithmetic. A
			// font height of 13 gives 26 + 6 + 1 = 33.
			rowHeight = 2 * font.Height + (font.Height / 2) + 1;

			// Only whole rows are counted. A 1000-pixel page with 33-pixel rows holds 30 rows, and
			// the remainder stays blank.
			int numRowsPerPage = ctx.ThisPageRect.Height / rowHeight;
			int rowCount = 0; // number of rows occupied on page
			Point point = new Point(ctx.ThisPageRect.X, ctx.ThisPageRect.Y);
			for (int i = currentPointIndex; i < this.recordingGroupMgr.PointList.Count; i++)
			{
				// When set, this point's configuration section already printed on an earlier page,
				// so only its IO mapping is printed here.
				if (!this.resumeIoMapping)
				{
					// check if section heading can still fit on page
					if (rowCount >= (numRowsPerPage - NumberOfHeaderRows))
					{
						// A new section needs its title, its column headers and at least one
						// parameter row. If fewer rows are left, the next page starts this point
						// again from its configuration section.
						this.currentParameterIndex = 0;
						this.currentPointIndex = i;
						break;
					}

					// The separator goes only between points on the same page, never at the top of
					// a page.
					if (i > 0 && rowCount > 0)
					{
						point.Y += rowHeight; // section separator
						nConsumedHeight += rowHeight;
						rowCount++;
					}

					// configuration parameters
					if (!PrintSection(ctx, true, i, numRowsPerPage, ref nConsumedHeight, ref rowCount, ref point))
					{
						// PrintSection has already stored the point and parameter to resume from.
						break;
					}

					point.Y += rowHeight; // section separator
					nConsumedHeight += rowHeight;
					rowCount++;
					this.currentParameterIndex = 0; // print IO mapping parameters from start

					if (rowCount >= numRowsPerPage) // check if no rows are left after printing configuration parameters
					{
						// Configuration ended on the last row. The next page resumes with this
						// point's IO mapping and skips its configuration.
						this.resumeIoMapping = true;
						this.currentPointIndex = i;
						break;
					}
				}
				
				// IOMapping parameters
				if (!PrintSection(ctx, false, i, numRowsPerPage, ref nConsumedHeight, ref rowCount, ref point))
				{
					break;
				}
				
				// Cleared so the next point's sections start from their first parameter and their
				// titles are not marked continued.
				this.currentParameterIndex = 0;
				isPrintingCompleted = i == (this.recordingGroupMgr.PointList.Count - 1);
			}

			return !isPrintingCompleted;
		}
		#endregion IPrintPainterEx implementation
		#region private methods
		/// <summary>
		/// print configuration or IO mapping section
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="configSection">configuration (true) or IO mapping (false) section</param>
		/// <param name="pointIndex">index of recording point in current group</param>
		/// <param name="rowsPerPage">rows per page</param>
		/// <param name="consumedHeight">consumed height</param>
		/// <param name="rowCount">rowCount on page</param>
		/// <param name="point">current point</param>
		/// <returns>true when all parameters of the section were printed</returns>
		private bool PrintSection(IPrintContext printContext, bool configSection, int pointIndex, int rowsPerPage, ref int consumedHeight, ref int rowCount, ref Point point)
		{
			// print section title
			PrintSectionTitle(printContext, configSection, pointIndex, ref rowCount, ref consumedHeight, ref point);

			// don't print the IO Mapping header if there isn't enough room for at least the first set of IO mappings
			this.resumeIoMapping = ((!configSection) && (rowCount >= rowsPerPage));

			// The title took the last free row. For an IO mapping section, resumeIoMapping was
			// just set, so the next page restarts that section, title included, without reprinting
			// the configuration.
			if (rowCount >= rowsPerPage)
			{
				this.currentParameterIndex = 0;
				this.currentPointIndex = pointIndex;
				return false;
			}

			// print column headers
			this.PrintSectionColumnHeaders(printContext, configSection, ref consumedHeight, ref point, ref rowCount);
			this.resumeIoMapping = ((!configSection) && (rowCount >= rowsPerPage));

			if (rowCount >= rowsPerPage)
			{
				this.currentParameterIndex = 0;
				this.currentPointIndex = pointIndex;
				return false;
			}

			// At least one parameter row fits, so any pending IO mapping resume is used up here.
			this.resumeIoMapping = false;

			int nextParameterIndex;
			
			// print points
			int finalParameterIndex;

			if (configSection)
			{
				// configuration points
				finalParameterIndex = this.recordingGroupMgr.GetParameterEditList(pointIndex, false).Count;
				nextParameterIndex = this.PrintConfigPointParameters(printContext, pointIndex, rowsPerPage, ref consumedHeight, ref rowCount, ref point);
			}
			else
			{
				// IO Mapping points
				finalParameterIndex = NumberOfMappingParameters;
				// This section is always three rows: RecordingPointInfo, PointEnabledInfo and
				// PointFailedInfo.
				nextParameterIndex = this.PrintIoMappingParameters(printContext, pointIndex, rowsPerPage, ref consumedHeight, ref rowCount, ref point);
				// Only a section cut off at the page end resumes on the next page; one that ends on
				// the last row is done, and the next point starts with its configuration.
				this.resumeIoMapping = nextParameterIndex < finalParameterIndex;
			}

			// check if all parameters were printed
			if (nextParameterIndex == finalParameterIndex)
			{
				return true;
			}

			// The section broke off at the page end. The next page continues from this parameter
			// of this point, and PrintSectionTitle marks the title continued because the index is
			// above zero.
			this.currentParameterIndex = nextParameterIndex;
			this.currentPointIndex = pointIndex;
			return false;
		}

		/// <summary>
		/// print configuration parameters
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="pointIndex">index of recording point in current group</param>
		/// <param name="rowsPerPage">rows per page</param>
		/// <param name="consumedHeight">consumed height</param>
		/// <param name="rowCount">rowCount on page</param>
		/// <param name="point">current point</param>
		/// <returns>nextParameterIndex // index of next parameter</returns>
		private int PrintConfigPointParameters(IPrintContext printContext, int pointIndex, int rowsPerPage, ref int consumedHeight, ref int rowCount, ref Point point)
		{
			// Returns the index after the last printed parameter, or the list length once all are
			// done. Entries below currentParameterIndex printed on an earlier page and are
			// skipped. With 10 parameters, currentParameterIndex 4 and room for 3 rows, entries 4
			// to 6 print and 7 is returned.
			int nextParameterIndex = 0;

			foreach (var parameterEditData in this.recordingGroupMgr.GetParameterEditList(pointIndex, false))
			{
				if (nextParameterIndex < this.currentParameterIndex)
				{
					nextParameterIndex++;
					continue;
				}

				this.PrintConfigPointParameter(printContext, point, parameterEditData);

				// next line
				point.X = printContext.ThisPageRect.X;
				point.Y += rowHeight;
				consumedHeight += rowHeight;
				rowCount++;
				nextParameterIndex++;

				// Stop at the last row of the page; the remaining parameters continue on the next
				// page.
				if (rowCount >= rowsPerPage)
				{
					break;
				}
			}

			return nextParameterIndex;
		}

		/// <summary>
		/// print IO mapping parameters
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="pointIndex">index of recording point in current group</param>
		/// <param name="numRowsPerPage">numRowsPerPage</param>
		/// <param name="consumedHeight">consumed height</param>
		/// <param name="rowCount">rowCount on page</param>
		/// <param name="point">current point</param>
		/// <returns>nextParameterIndex // index of next parameter</returns>
		private int PrintIoMappingParameters(IPrintContext printContext, int pointIndex, int numRowsPerPage, ref int consumedHeight, ref int rowCount, ref Point point)
		{
			int nextParameterIndex = 0;

			if (pointIndex >= this.recordingGroupMgr.PointList.Count)
			{
				// An index past the list prints nothing and returns 0.
				return nextParameterIndex;
			}

			RecordingPoint recordingPoint = this.recordingGroupMgr.PointList[pointIndex];
			// This runs before the three parameters are collected, so they are read after this
			// call.
			this.recordingGroupMgr.UpdateParamInfoForRecordingPointMappingRef(recordingPoint.RecordingPointInfo.VariableRef, recordingPoint);
			// The order is fixed; currentParameterIndex and NumberOfMappingParameters refer to
			// positions in this collection.
			var recordingPointParams = new Collection<RecordingPointParameter>
			{
				this.recordingGroupMgr.PointList[pointIndex].RecordingPointInfo,
				this.recordingGroupMgr.PointList[pointIndex].PointEnabledInfo,
				this.recordingGroupMgr.PointList[pointIndex].PointFailedInfo
			};

			foreach (var recordingPointParameter in recordingPointParams)
			{
				if ((this.currentParameterIndex > 0) && (nextParameterIndex < this.currentParameterIndex))
				{
					nextParameterIndex++;
					continue;
				}

				this.PrintIoMappingParameter(printContext, point, recordingPointParameter);

				// next line
				point.X = printContext.ThisPageRect.X;
				point.Y += rowHeight;
				consumedHeight += rowHeight;
				rowCount++;
				nextParameterIndex++;

				if (rowCount >= numRowsPerPage)
				{
					break;
				}
			}

			return nextParameterIndex;
		}

		/// <summary>
		/// print recording point section column headers
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="configSection">configSection</param>
		/// <param name="consumedHeight">consumedHeight</param>
		/// <param name="point">point</param>
		/// <param name="rowCount">rowCount</param>
		private void PrintSectionColumnHeaders(IPrintContext printContext, bool configSection, ref int consumedHeight, ref Point point, ref int rowCount)
		{
			// header font
			using Font headerFont = new Font(FontFamily, FontSize, FontStyle.Underline);
			using SolidBrush brush = new SolidBrush(SystemColors.WindowText);
			if (configSection)
			{
				// configuration column headers
				for (int i = 0; (i < this.configColumnOffsets.Length) && (i < this.configColumnHeaders.Length); i++)
				{
					// Offsets are added to the running X, so each one is the gap from the previous
					// column. The values 0, 330, 170, 520 place columns at 0, 330, 500 and 1020
					// pixels from the page's left edge. The loop stops at the shorter of the
					// offset and header arrays.
					point.X += this.configColumnOffsets[i];
					printContext.Graphics.DrawString(this.configColumnHeaders[i] + ":", headerFont, brush, point);
				}
			}
			else
			{
				// IO mapping column headers
				for (int i = 0; (i < this.mappingColumnOffsets.Length) && (i < this.mappingColumnHeaders.Length); i++)
				{
					point.X += this.mappingColumnOffsets[i];
					printContext.Graphics.DrawString(this.mappingColumnHeaders[i] + ":", headerFont, brush, point);
				}
			}

			// Back to the page's left edge, since the loop moved X.
			point.X = printContext.ThisPageRect.X;
			point.Y += rowHeight;
			consumedHeight += rowHeight;
			rowCount++;
		}

		/// <summary>
		/// print section title
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="configSection">configSection</param>
		/// <param name="pointIndex">pointIndex</param>
		/// <param name="rowCount">rowCount</param>
		/// <param name="consumedHeight">consumedHeight</param>
		/// <param name="point">point</param>
		private void PrintSectionTitle(IPrintContext printContext, bool configSection, int pointIndex, ref int rowCount, ref int consumedHeight, ref Point point)
		{
			// title font
			using Font titleFont = new Font(FontFamily, FontSize, FontStyle.Bold);
			using SolidBrush brush = new SolidBrush(SystemColors.WindowText);
			// A section resuming mid-way, with currentParameterIndex above zero, gets a continued
			// suffix. Points are numbered from 1, so index 0 prints as point 1.
			string continued = this.currentParameterIndex > 0 ? string.Format(CultureInfo.InvariantCulture, " ({0})", Properties.Resources.Continued) : string.Empty;
			printContext.Graphics.DrawString(string.Format(CultureInfo.InvariantCulture, "{0} {1} - {2}{3}:", Properties.Resources.Point, pointIndex + 1, configSection ? Properties.Resources.Parameters : Properties.Resources.IOMapping, continued), titleFont, brush, point);

			point.Y += rowHeight; // next line
			consumedHeight += rowHeight;
			rowCount++;
		}

		/// <summary>
		/// print a configuration point parameter
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="point">point to start printing</param>
		/// <param name="parameterEditData">ParameterEditData to print at specified point</param>
		private void PrintConfigPointParameter(IPrintContext printContext, Point point, ParameterEditData parameterEditData)
		{
			using SolidBrush brush = new SolidBrush(SystemColors.WindowText);
			using Font font = new Font(FontFamily, FontSize);
			for (int i = 0; i < this.configColumnOffsets.Length; i++)
			{
				// X runs as in the column headers, so each value lines up under its header. The
				// cases follow the header order: name, type, value, description. point is a copy,
				// so moving X here leaves the caller's position unchanged.
				point.X += this.configColumnOffsets[i];
				string text = string.Empty;
				switch (i)
				{
					case 0:
						text = parameterEditData.Name;
						break;
					case 1:
						text = parameterEditData.DisplayedDataType;
						break;
					case 2:
						text = parameterEditData.Value;
						break;
					case 3:
						text = parameterEditData.Description;
						break;
				}

				printContext.Graphics.DrawString(text, font, brush, point);
			}
		}

		/// <summary>
		/// print an IO mapping parameter
		/// </summary>
		/// <param name="printContext">IPrintContext</param>
		/// <param name="point">point to start printing</param>
		/// <param name="recordingPointParameter">RecordingPointParameter to print at specified point</param>
		private void PrintIoMappingParameter(IPrintContext printContext, Point point, RecordingPointParameter recordingPointParameter)
		{
			using SolidBrush brush = new SolidBrush(SystemColors.WindowText);
			using Font font = new Font(FontFamily, FontSize);
			for (int i = 0; i < this.mappingColumnOffsets.Length; i++)
			{
				point.X += this.mappingColumnOffsets[i];
				string text = string.Empty;
				switch (i)
				{
					case 0:
						text = recordingPointParameter.Name;
						break;
					case 1:
						// strip std:
						text = recordingPointParameter.ParameterType;
						// Only a leading std: is removed, compared ordinally. std:BOOL prints as
						// BOOL; other text prints unchanged.
						if (text.IndexOf("std:", StringComparison.Ordinal) == 0)
						{
							text = text.Substring("std:".Length);
						}

						break;
					case 2:
						text = recordingPointParameter.VariableRef;
						break;
					case 3:
						text = recordingPointParameter.ParameterDescription;
						break;
				}

				printContext.Graphics.DrawString(text, font, brush, point);
			}
		}

		#endregion private methods
	}
	#endregion PrintPainter
}
