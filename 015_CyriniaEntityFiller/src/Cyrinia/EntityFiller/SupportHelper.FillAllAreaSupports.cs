/*
 * Computes per-layer support areas using one of two pipelines, chosen by the profile's support
 * fill type. The tree pipeline awaits overhang detection, contact points, node dropping, smoothing
 * and circle drawing in strict order, each stage consuming the previous result, and returns an
 * empty dictionary as soon as any stage reports failure. The other pipeline runs successive fill
 * and trim passes over one shared list of micro-layer offsets, checking cancellation between
 * passes. When a support interface is enabled, it also unites contact areas across layer groups
 * and splits the union per layer.
 */
using Cyrinia.SettingsDB.Enums;
using Cyrinia.SettingsDB.Models;

namespace Cyrinia.EntityFiller
{
	public static partial class SupportHelper
	{
		public static async Task<Dictionary<SupportLayerData, (List<List<List<MSClipperLib.IntPoint>>> WholeSupportArea, List<List<List<MSClipperLib.IntPoint>>>? IsolineBySupportPolygons)>> FillAllAreaSupportsAsync(
	   List<SupportLayerData> supportLayerDatas,
	   SessionSet sessionSet,
	   CancellationToken token,
	   List<List<SupportLayerData>> layerGroups)
		{
			Dictionary<SupportLayerData, (List<List<List<MSClipperLib.IntPoint>>> WholeSupportArea, List<List<List<MSClipperLib.IntPoint>>>? IsolineBySupportPolygons)> resultSupport;

			// Only the Tree fill type takes the staged node pipeline, and every other type falls
			// to the offset-based branch.
			if (((ProfileTotal)sessionSet.Profile).SupportFillType == SupportInfillType.Tree)
			{
				resultSupport = new();
				// Each stage is awaited before the next starts, and its progress callback discards
				// the value it receives.
				var overhangTask = DetectOverhangsAsync(
					supportLayerDatas,
					sessionSet,
					token,
					_ => { });

				var overhangResult = await overhangTask;
				if (!overhangResult.Success)
				{
					return resultSupport;
				}

				var contactPointsTask = GenerateContactPointsAsync(
					supportLayerDatas,
					overhangResult.NormalRegions,
					sessionSet,
					token);

				var contactResult = await contactPointsTask;
				if (!contactResult.Success)
				{
					return resultSupport;
				}

				var dropTask = DropNodes(
					supportLayerDatas,
					sessionSet,
					contactResult,
					token);

				var dropResult = await dropTask;
				if (!dropResult.Success)
				{
					return resultSupport;
				}

				var smoothTask = SmoothNodesAsync(
					dropResult,
					token,
					_ => { });

				var smoothResult = await smoothTask;
				if (!smoothResult.Success)
				{
					return resultSupport;
				}

				var drawTask = DrawCirclesAsync(
					smoothResult,
					supportLayerDatas,
					sessionSet,
					token,
					_ => { });

				var drawResult = await drawTask;
				// A draw failure returns a fresh empty dictionary, just as the earlier failures
				// return the still-empty result.
				if (!drawResult.Success)
					return new();

				resultSupport = drawResult.SupportAreas;
			}

			else
			{
				// micro layers, each has all found coordinates to layers above
				var layers = await GenerateLayerOffsetsForSupportsAsync(supportLayerDatas, sessionSet, token);

				token.ThrowIfCancellationRequested();
				if (!((ProfileTotal)sessionSet.Profile).GenerateInternalSupport)
				{
					FillAbovePartArea(layers);
					token.ThrowIfCancellationRequested();
				}

				await FillTopContactAreaAsync(layers, sessionSet, token);

				token.ThrowIfCancellationRequested();
				// The cast truncates any fraction, so a distance of 150 becomes an opening of 150
				// and a wall distance of 600.
				int selfSupportDitance = (int)(sessionSet.Profile.SelfSupportDistanceUM);
				// As Self-Support Distance is used as opening amount, multiply it 4 to make it distance from wall
				int distance = selfSupportDitance * 4;

				await FillWholeSupportAreaAsync(layers, distance, token);

				token.ThrowIfCancellationRequested();

				if (((ProfileTotal)sessionSet.Profile).GenerateSupportBottomInterface)
				{
					await FillBottomContactAreaAsync(layers, sessionSet, token);
					token.ThrowIfCancellationRequested();
				}

				await TrimSupportsAsync(layers, sessionSet, token);
				token.ThrowIfCancellationRequested();

				// With neither interface enabled, layerGroups goes unused and each layer's second
				// tuple element is null.
				if (!(((ProfileTotal)sessionSet.Profile).GenerateSupportBottomInterface || ((ProfileTotal)sessionSet.Profile).GenerateSupportTopInterface))
				{
					resultSupport = new();
					foreach (var item in layers)
						resultSupport.Add(item.Item1, (item.Item2.WholeSupportArea, null));
				}
				else
				{
					// The dictionary built here is passed both to the union step and to the final
					// split.
					var structure = ToMicroLayerDictionary(layers);

					var groupResult = await UniteContactAreaAsync(structure, layerGroups, sessionSet, token);
					token.ThrowIfCancellationRequested();

					var resultUnion = await GenerateInterfaceAreaAsync(groupResult, sessionSet, token);
					token.ThrowIfCancellationRequested();

					resultSupport = await SplitSupportAreaAsync(resultUnion, structure, sessionSet, token);
				}
			}

			return resultSupport!;
		}
	}
}
