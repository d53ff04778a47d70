// Stand-in for the Spine Unity attachment tools (Spine.Unity.Modules.AttachmentTools): atlas pages and
// regions from Unity materials and sprites, and re-mapped copies of attachments (no textures are built).
using UnityEngine;

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AtlasUtilities
    {
        public static AtlasPage ToSpineAtlasPage(this Material m)
        {
            var page = new AtlasPage { name = m.name, rendererObject = m };
            Texture t = m.mainTexture;
            if (t != null)
            {
                page.width = t.width;
                page.height = t.height;
            }
            return page;
        }

        // A region covering the sprite's rect in its texture; page is left for the caller when isolatedTexture is false.
        public static AtlasRegion ToAtlasRegion(this Sprite s, bool isolatedTexture = false)
        {
            Rect r = s.textureRect;
            var region = new AtlasRegion
            {
                name = s.name,
                x = (int)r.x,
                y = (int)r.y,
                width = (int)r.width,
                height = (int)r.height,
                originalWidth = (int)r.width,
                originalHeight = (int)r.height
            };
            Texture2D t = s.texture;
            if (t != null && t.width > 0 && t.height > 0)
            {
                region.u = r.x / t.width;
                region.v = (r.y + r.height) / t.height;
                region.u2 = (r.x + r.width) / t.width;
                region.v2 = r.y / t.height;
                if (isolatedTexture)
                {
                    region.page = new AtlasPage { name = t.name, width = t.width, height = t.height };
                }
            }
            return region;
        }
    }

    public static class AttachmentCloneExtensions
    {
        // A copy of the attachment showing region; region attachments take the region's size times scale.
        public static Attachment GetRemappedClone(this Attachment o, AtlasRegion atlasRegion, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false, float scale = 0.01f)
        {
            if (o == null)
            {
                return null;
            }
            Attachment copy = o.Copy();
            var region = copy as RegionAttachment;
            if (region != null)
            {
                region.Region = atlasRegion;
                region.RendererObject = atlasRegion;
                if (!useOriginalRegionSize && atlasRegion != null)
                {
                    region.Width = atlasRegion.width * scale;
                    region.Height = atlasRegion.height * scale;
                }
            }
            return copy;
        }
    }
}
