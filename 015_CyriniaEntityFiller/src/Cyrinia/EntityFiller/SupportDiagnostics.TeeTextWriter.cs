/*
 * Part of a text writer that copies output to an array of writers. Line ends and flushes go to
 * each writer in array order, and disposal only flushes them without closing them.
 */
namespace Cyrinia.EntityFiller
{
    /// <summary>
    /// 支撑生成诊断工具
    /// 用于分析和调试支撑/覆盖区域问题
    /// </summary>
    public static partial class SupportDiagnostics
    {
        /// <summary>
        /// 多路输出Writer
        /// </summary>
        internal partial class TeeTextWriter : System.IO.TextWriter
        {
            public override void WriteLine()
            {
                for (int i = 0; i < writers.Length; i++)
                {
                    writers[i].WriteLine();
                }
            }

            public override void Flush()
            {
                for (int i = 0; i < writers.Length; i++)
                {
                    writers[i].Flush();
                }
            }

            protected override void Dispose(bool disposing)
            {
                // Flushing happens only on explicit disposal, because during finalization the
                // wrapped writers may already have been finalized.
                if (disposing)
                {
                    for (int i = 0; i < writers.Length; i++)
                    {
                        writers[i].Flush();
                    }
                }
                base.Dispose(disposing);
            }
        }
    }
}
