// Stand-in for the host IDE: printing, where each page is drawn on a page bitmap's Graphics.
using System.Drawing;

namespace _3S.CoDeSys.Core.Printing
{
    public interface IPrintContext
    {
        Graphics Graphics { get; }

        Rectangle ThisPageRect { get; }
    }

    public class PrintContext : IPrintContext
    {
        public PrintContext(Graphics graphics, Rectangle thisPageRect)
        {
            Graphics = graphics;
            ThisPageRect = thisPageRect;
        }

        public Graphics Graphics { get; }

        public Rectangle ThisPageRect { get; }
    }

    public interface IPrintPainterEx
    {
        /// <summary>Draws one page; false when no page follows.</summary>
        bool PrintPage(IPrintContext ctx, out int nConsumedHeight);
    }

    public interface IPrintableEx
    {
        IPrintPainterEx CreatePrintPainter(long nPosition, int nLength);
    }
}
