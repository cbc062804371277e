/*
 * Rewrites a Spine animation's attachment keys so that, slot by slot, chosen attachment names
 * become replacement names. TargetAttachments maps a slot index to a table of old names and new
 * names. ReplaceInAnimation walks every AttachmentTimeline in an animation and swaps the matching
 * names in place.
 */
using System.Collections.Generic;
using Spine;

namespace SpineUtils {
	/// <summary>
	/// アニメーションが切り替える Attachment を、スロットごとに別の Attachment に差し替える
	/// </summary>
	public static class AttachmentReplacer {
		/// <summary>
		/// 差し替え対象：スロットのインデックスごとに、元の Attachment 名と差し替え後の名前
		/// </summary>
		public class TargetAttachments {
			private Dictionary<int, Dictionary<string, string>> targets = new Dictionary<int, Dictionary<string, string>>();

			/// <summary>
			/// Adding the same slot and name twice keeps only the last replacement.
			/// </summary>
			public void Add(int slotIndex, string attachmentName, string replacementName) {
				Dictionary<string, string> names;
				if (!targets.TryGetValue(slotIndex, out names)) {
					names = new Dictionary<string, string>();
					targets.Add(slotIndex, names);
				}
				names[attachmentName] = replacementName;
			}

			public bool TryGetReplacement(int slotIndex, string attachmentName, out string replacementName) {
				replacementName = null;
				Dictionary<string, string> names;
				// Null names never match and stay null; Dictionary lookups throw on a null key, so
				// the null check has to come first.
				return attachmentName != null && targets.TryGetValue(slotIndex, out names) && names.TryGetValue(attachmentName, out replacementName);
			}
		}

		/// <summary>
		/// アニメーション内の AttachmentTimeline のキーを書き換える（アニメーション自体が変わるので、以降の再生すべてに効く）
		/// </summary>
		public static void ReplaceInAnimation(Animation animation, TargetAttachments targetAttachments) {
			foreach (Timeline timeline in animation.Timelines) {
				AttachmentTimeline attachmentTimeline = timeline as AttachmentTimeline;
				if (attachmentTimeline == null) {
					continue;
				}
				string[] names = attachmentTimeline.AttachmentNames;
				for (int i = 0; i < names.Length; i++) {
					string replacementName;
					// Each key is looked up once per call, so replacements are not chained within
					// one pass. Calling again would apply the table to the already-replaced names.
					if (targetAttachments.TryGetReplacement(attachmentTimeline.SlotIndex, names[i], out replacementName)) {
						names[i] = replacementName;
					}
				}
			}
		}
	}
}
