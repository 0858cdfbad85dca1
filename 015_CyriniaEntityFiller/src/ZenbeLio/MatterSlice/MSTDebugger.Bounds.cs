namespace ZenbeLio.MatterSlice
{
    public static partial class MSTDebugger
    {
        private partial class OutlineBounds
        {
            public void Add(long x, long y)
            {
                MinX = Math.Min(MinX, x);
                MinY = Math.Min(MinY, y);
                MaxX = Math.Max(MaxX, x);
                MaxY = Math.Max(MaxY, y);
            }

            /// <summary>Grows the bounds on every side by the given share of their size.</summary>
            public void Inflate(double fraction)
            {
                if (MinX > MaxX || MinY > MaxY)
                    return;
                var dx = (long)Math.Ceiling((MaxX - MinX) * fraction);
                var dy = (long)Math.Ceiling((MaxY - MinY) * fraction);
                MinX -= dx;
                MaxX += dx;
                MinY -= dy;
                MaxY += dy;
            }
        }
    }
}
