/*
 * Builds wipe tower geometry once, in the constructor, from the session profile: a rectangle is
 * offset into print loops, then further into rounded brim rings, and the polygon optimizer orders
 * both sets. The bare rectangle becomes ClearPolygon and its centre PointForChange.
 */
using System.Collections.Generic;
using System.Linq;
using MSClipperLib;
using Cyrinia.SettingsDB.Models;
using Cyrinia.Aura.Engine.Util.GeometryBasics;
using Cyrinia.Aura.Engine.Util.PolygonOptimizer;

namespace Cyrinia.LayersStruct.PrintLayer
{
	public class WipeTower : IWipeTower
	{
		public List<List<Segment>> PrintPolygons { get; private set; }
		public List<List<Segment>> Brim { get; private set; }
		public List<Segment> ClearPolygon { get; private set; }
		public IntPoint PointForChange { get; private set; }

		private readonly SessionSet sessionSet;
		private readonly PolygonOptimizer polygonOptimizer;

		public WipeTower(SessionSet sessionSet)
		{
			this.sessionSet = sessionSet;
			PrintPolygons = new List<List<Segment>>();
			Brim = new List<List<Segment>>();
			polygonOptimizer = new PolygonOptimizer();
			CreatePolygons();
		}

		private void CreatePolygons()
		{
			int loopsCount = ((ProfileTotal)sessionSet.Profile).WipeTowerLoopsCount;
			int brimLoopsCount = ((ProfileTotal)sessionSet.Profile).WipeTowerBrimLoopsCount;
			// Profile sizes are scaled by 1000 and truncated to integer coordinates; for example,
			// a position of 12.3456 becomes 12345.
			int posX = (int)(((ProfileTotal)sessionSet.Profile).WipeTowerPosX * 1000);
			int posY = (int)(((ProfileTotal)sessionSet.Profile).WipeTowerPosY * 1000);
			int width = (int)(((ProfileTotal)sessionSet.Profile).WipeTowerWidth * 1000);
			int length = (int)(((ProfileTotal)sessionSet.Profile).WipeTowerLength * 1000);
			IntPoint point1 = new IntPoint(posX, posY, 0);
			IntPoint point4 = new IntPoint(posX + width, posY, 0);
			IntPoint point3 = new IntPoint(posX + width, posY + length, 0);
			IntPoint point2 = new IntPoint(posX, posY + length, 0);
			List<IntPoint> polygon = new List<IntPoint>
			{
				point3, point2, point1, point4,
			};
			// Offsets step by one Inset0EWUM starting at minus half of it: with 400 and three
			// loops the offsets are -200, 200 and 600, leaving inset at 1000.
			int inset = -sessionSet.Profile.Inset0EWUM / 2;
			for (int i = 0; i < loopsCount; i += 1)
			{
				List<IntPoint> loopPolygon = PolygonHelper.Offset(polygon, inset).First();
				PrintPolygons.Add(PolygonHelper.PointsToSegments(loopPolygon, true));
				inset += sessionSet.Profile.Inset0EWUM;
			}

			IntPoint tempPoint = new IntPoint();
			// Brim rings continue from where the loops stopped; with no loops they start at minus
			// half a width.
			for (int w = 0; w < brimLoopsCount; w += 1)
			{
				List<IntPoint> brimPolygon = PolygonHelper.OffsetRound(polygon, inset).First();
				Brim.Add(PolygonHelper.PointsToSegments(brimPolygon, true));
				inset += sessionSet.Profile.Inset0EWUM;
			}
			// Reversed so the last-generated brim ring comes first.
			Brim.Reverse();
			int optimizeDistance = (int)(1.5 * sessionSet.Profile.Inset0EWUM);
			PrintPolygons = polygonOptimizer.Optimize(PrintPolygons, PolygonOptimizer.GetPointByClosestPoint, ref tempPoint, optimizeDistance);
			// tempPoint is passed by reference to both calls, so the brim ordering starts from
			// whatever the loop ordering left in it.
			Brim = polygonOptimizer.OptimizeWithoutReorder(Brim, PolygonOptimizer.GetPointByClosestPoint, ref tempPoint);
			ClearPolygon = PolygonHelper.PointsToSegments(polygon, true);
			PointForChange = new IntPoint(width / 2 + posX, length / 2 + posY, 0);
		}
	}
}
