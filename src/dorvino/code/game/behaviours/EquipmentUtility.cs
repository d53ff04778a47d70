/*
 * Dresses a Spine skeleton with equipment by building runtime skins from item sprites. Each setter
 * rebuilds a hammer, tool or magic skin, either by cloning template-skin attachments with the
 * sprite's texture or by copying default-skin attachments, and then marks the skin dirty. Update
 * merges the parts into one active skin and applies it at most once per frame. CheckInitialize
 * must run before any setter; Awake ensures this and then gives every part its placeholder
 * graphics.
 */
using UnityEngine;
using dorvino.code.game.items;
using dorvino.code.game.user_data;
using Spine;
using Spine.Unity.Modules.AttachmentTools;
using Spine.Unity;

namespace dorvino.code.game.behaviours {
public class EquipmentUtility : MonoBehaviour {

	[SpineSkin(defaultAsEmptyString: true)]
	[Header("Spine Config Data")]
	public string templateSkinName = "equipment";

	public Material sourceMaterial;

    public Sprite missingElementSprite;

	public Sprite oldHandSprite;

	SkeletonAnimation skeletonAnimation;
	Skin templateSkin;
	Skin hammerSkin;
	Skin toolSkin;
	Skin magicSkin;
	Skin activeSkin;

    /// <summary>
    /// Every setter sets this flag; Update rebuilds activeSkin only while it is true, so several
    /// changes in one frame cost one rebuild.
    /// </summary>
    bool isDirtySkin;

    bool isHammerVisible;
    bool isOldHandVisible;
    bool isMagicVisible;

    bool hasHammer;
    bool hasTool;
    bool hasMagic;

	private void Awake()
	{
		CheckInitialize();

		SetHammerGraphics(null);
		SetToolGraphics(null);
		SetMagicGraphics(null);
	}

	public void CheckInitialize()
	{
		// Guarded by skeletonAnimation, so repeated calls, including Awake's, set up the skins
		// only once.
		if (skeletonAnimation == null)
		{
			skeletonAnimation = GetComponent<SkeletonAnimation>();
			skeletonAnimation.Initialize(false);

			hammerSkin = new Skin("active_hammer");
			toolSkin = new Skin("active_tool");
			magicSkin = new Skin("active_magic");
			activeSkin = new Skin("active_skin");

			isDirtySkin = true;

            // Without an assigned material, the MeshRenderer's material becomes the source for
            // remapped materials.
            if (sourceMaterial == null) {
                MeshRenderer sourceRenderer = GetComponent<MeshRenderer>();
                sourceMaterial = sourceRenderer.material;
            }
		}
	}

    public void Update()
    {
        if (isDirtySkin)
        {
            activeSkin.Clear();

            // Body Colors First 
            if (hasMagic)
                activeSkin.Append(magicSkin);
            if (isHammerVisible && hasHammer)
                activeSkin.Append(hammerSkin);

            activeSkin.Append(toolSkin);

            Skeleton skeleton = skeletonAnimation.skeleton;
            skeleton.SetSkin(activeSkin);
            // Resetting slots to setup pose and updating with zero time shows the new attachments
            // without advancing the animation.
            skeleton.SetSlotsToSetupPose();
            skeletonAnimation.Update(0f);

            isDirtySkin = false;
        }
    }

	void SetRemappedAttachment(Skin skin, string slot_and_key_name, Sprite sprite){
		SetRemappedAttachment(skin, slot_and_key_name, slot_and_key_name, sprite);
	}

	void SetRemappedAttachment(Skin skin, string slot_name, string attachment_key, Sprite sprite)
	{
		Skeleton skeleton = skeletonAnimation.skeleton;
		int slotIndex = skeleton.FindSlotIndex(slot_name);
		if (templateSkin == null)
		{
			// The template skin is looked up once by name and then cached.
			templateSkin = skeletonAnimation.skeleton.Data.FindSkin(templateSkinName);
		}

		var templateAttachment = templateSkin.GetAttachment(slotIndex, attachment_key);
		Attachment customAttachment = CreateCustomAttachment(templateAttachment, sprite, sourceMaterial);

		// If the clone fails, the skin holds no attachment for that key, but it is still marked
		// dirty.
		if (customAttachment != null)
			skin.SetAttachment(slotIndex, attachment_key, customAttachment);

        isDirtySkin = true;
	}

	Attachment CreateCustomAttachment(Attachment template, Sprite sprite, Material sourceMaterial)
	{
		// Each call makes a new material that copies the source's properties and keywords but uses
		// the sprite's texture.
		var remappedMaterial = new Material(sourceMaterial.shader);

		if (sourceMaterial != null)
		{
			remappedMaterial.CopyPropertiesFromMaterial(sourceMaterial);
			remappedMaterial.shaderKeywords = sourceMaterial.shaderKeywords;
		}
		remappedMaterial.mainTexture = sprite.texture;

		AtlasPage page = remappedMaterial.ToSpineAtlasPage();

		AtlasRegion region = sprite.ToAtlasRegion(false);
		region.page = page;

		// The scale converts pixels to units, so 100 pixels per unit gives 0.01.
		return template.GetRemappedClone(region, true, false, 1 / sprite.pixelsPerUnit);
	}

	void SetBuiltInAttachment(Skin skin, string slot_name, string attachment_key)
	{
		Skeleton skeleton = skeletonAnimation.skeleton;
		int slotIndex = skeleton.FindSlotIndex(slot_name);
		var builtInAttachment = skeleton.Data.DefaultSkin.GetAttachment(slotIndex, attachment_key);
		// The default-skin attachment found by attachment_key is stored under the slot's name, so
		// missing_bandage lands under the key bandage_backward.
		skin.SetAttachment(slotIndex, slot_name, builtInAttachment);

		isDirtySkin = true;
	}

	/// <summary>
	/// Only records the flag; the tool sprite changes the next time SetToolGraphics is called.
	/// </summary>
	public void SetOldHandVisibility(bool isVisible)
	{
        isDirtySkin = true;
		isOldHandVisible = isVisible;
	}

	public void SetHammerVisibility(bool isVisible)
	{
		isDirtySkin = true;
		isHammerVisible = isVisible;
	}

    public void SetHammerGraphics(Weapon hammer){
		isDirtySkin = true;
		hammerSkin.Clear();

		// Without a hammer, every hammer slot gets the placeholder sprite, and hasHammer keeps it
		// out of the merged skin.
		if (hammer == null)
		{
			hasHammer = false;
            SetRemappedAttachment(hammerSkin, "zaldezo_hammer", missingElementSprite);
            SetRemappedAttachment(hammerSkin, "zaldezo_hammer_backward_handle", missingElementSprite);
            SetRemappedAttachment(hammerSkin, "zaldezo_hammer_backward_head", missingElementSprite);
            SetRemappedAttachment(hammerSkin, "zaldezo_hammer_forward_handle", missingElementSprite);
            SetRemappedAttachment(hammerSkin, "zaldezo_hammer_forward_head", missingElementSprite);
            SetRemappedAttachment(hammerSkin, "zaldezo_hammer_top_head", missingElementSprite);
        }
        else
        {
			hasHammer = true;
			SetRemappedAttachment(hammerSkin, "zaldezo_hammer", hammer.SpineSprite);
			SetRemappedAttachment(hammerSkin, "zaldezo_hammer_backward_handle", hammer.SpineBackwardHandle);
			SetRemappedAttachment(hammerSkin, "zaldezo_hammer_backward_head", hammer.SpineBackwardHead);
			SetRemappedAttachment(hammerSkin, "zaldezo_hammer_forward_handle", hammer.SpineForwardHandle);
			SetRemappedAttachment(hammerSkin, "zaldezo_hammer_forward_head", hammer.SpineForwardHead);
			SetRemappedAttachment(hammerSkin, "zaldezo_hammer_top_head", hammer.SpineTopHead);
		}
	}

	public void SetToolGraphics(Weapon tool){
        // While the old hand is visible it replaces any tool, including none.
        if (isOldHandVisible) {
            SetToolGraphicsSprite(oldHandSprite);
            return;
		}

		if (tool == null) {
			SetToolGraphicsSprite(null);
		} else {
			SetToolGraphicsSprite(tool.SpineSprite);
		}
	}

    private void SetToolGraphicsSprite(Sprite toolSprite)
    {
		isDirtySkin = true;
		toolSkin.Clear();

		// With no tool, the placeholder weapon shows with the default bandages; with a tool, the
		// bandages are swapped for missing_bandage.
		if (toolSprite == null)
		{
			SetRemappedAttachment(toolSkin, "front_weapon", missingElementSprite );
			SetBuiltInAttachment(toolSkin, "bandage_backward", "bandage_backward");
			SetBuiltInAttachment(toolSkin, "bandage_down_front", "bandage_down_front");
			SetBuiltInAttachment(toolSkin, "bandage_forward", "bandage_forward");
			SetBuiltInAttachment(toolSkin, "bandage_side", "bandage_side");
		}
		else
		{
			SetRemappedAttachment(toolSkin, "front_weapon", toolSprite);
			SetBuiltInAttachment(toolSkin, "bandage_backward", "missing_bandage");
			SetBuiltInAttachment(toolSkin, "bandage_down_front", "missing_bandage");
			SetBuiltInAttachment(toolSkin, "bandage_forward", "missing_bandage");
			SetBuiltInAttachment(toolSkin, "bandage_side", "missing_bandage");
		}
    }

	public void SetMagicGraphics(Item item)
	{
		isDirtySkin = true;
		magicSkin.Clear();

		if (item == null)
		{
			hasMagic = false;

			SetRemappedAttachment(magicSkin, "magic_item", missingElementSprite);
			SetRemappedAttachment(magicSkin, "magic_item_in_hand", missingElementSprite);
        }
        else
        {
            hasMagic = true;
            SetRemappedAttachment(magicSkin, "magic_item", item.SpineSprite);
            SetRemappedAttachment(magicSkin, "magic_item_in_hand", item.SpineSpriteSecondary);

        }
	}

	/// <summary>
	/// Changes only the in-hand attachment and keeps the rest of magicSkin, unlike
	/// SetMagicGraphics, which clears it first.
	/// </summary>
	public void SetMagicItemInHandGraphics(Item item)
	{
		isDirtySkin = true;
        
		if (item == null)
		{
			hasMagic = false;

            SetRemappedAttachment(magicSkin, "magic_item_in_hand", missingElementSprite);
        }
        else
        {
            hasMagic = true;
            SetRemappedAttachment(magicSkin, "magic_item_in_hand", item.SpineSpriteSecondary);

        }
	}

}
}
