/*
 * Describes one wearable item whose mesh pieces are split into per-limb arrays, and handles
 * fitting those pieces onto a character skeleton and putting them back afterward. Awake records
 * each piece's local scale, position and rotation. Rig then moves the matching pieces onto limb
 * and head transforms at identity local pose, and Recycle pulls every piece back under this
 * object, restores the recorded pose and layer, and hands the object to the pool, so Awake must
 * run before Rig or Recycle. Generate packs the item into a serializable combo descriptor, and
 * CreateWorldModelFromDescriptor can build a standalone display model from such a descriptor.
 * Unlock state lives in PlayerPrefs keyed by the item id, and static helpers turn raw stats and
 * levels into gameplay values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public partial class Clothing : MonoBehaviour
{
    /// <summary>
    /// Pieces attached to the body transform by Rig; each piece is shown only if its male flag
    /// matches the rig's. All seven part arrays must be assigned, even if empty, because Awake and
    /// Recycle read their Length.
    /// </summary>
    public ClothingPart[] bodyParts;
    public ClothingPart[] rightArmParts;
    public ClothingPart[] leftArmParts;
    public ClothingPart[] rightLegParts;
    public ClothingPart[] leftLegParts;
    /// <summary>
    /// Head pieces placed by RigHeadParts; Rig hides every piece in the B set, and only Recycle
    /// shows them again.
    /// </summary>
    public ClothingPart[] headParts_A;
    public ClothingPart[] headParts_B;
    /// <summary>
    /// Compared with other items' type when Rig purges, and mapped to the combo's type by Generate.
    /// </summary>
    public Clothing.Type type;
    public Clothing.ClothingComboDescriptor comboDescriptor;
    /// <summary>
    /// Serves as the PlayerPrefs key for unlock state and as the id copied into the part descriptor
    /// by Generate.
    /// </summary>
    public string id;
    public Rarity rarity;
    /// <summary>
    /// Local scale, position and rotation of each piece as found in Awake, index-aligned with the
    /// matching part array, so Recycle can undo the identity pose that Rig applies.
    /// </summary>
    private UnityEngine.Vector3[] bodyPartsScale;
    private UnityEngine.Vector3[] rightArmPartsScale;
    private UnityEngine.Vector3[] leftArmPartsScale;
    private UnityEngine.Vector3[] rightLegPartsScale;
    private UnityEngine.Vector3[] leftLegPartsScale;
    private UnityEngine.Vector3[] headPartsScale_A;
    private UnityEngine.Vector3[] headPartsScale_B;
    private UnityEngine.Vector3[] bodyPartsPosition;
    private UnityEngine.Vector3[] rightArmPartsPosition;
    private UnityEngine.Vector3[] leftArmPartsPosition;
    private UnityEngine.Vector3[] rightLegPartsPosition;
    private UnityEngine.Vector3[] leftLegPartsPosition;
    private UnityEngine.Vector3[] headPartsPosition_A;
    private UnityEngine.Vector3[] headPartsPosition_B;
    private UnityEngine.Quaternion[] bodyPartsRotation;
    private UnityEngine.Quaternion[] rightArmPartsRotation;
    private UnityEngine.Quaternion[] leftArmPartsRotation;
    private UnityEngine.Quaternion[] rightLegPartsRotation;
    private UnityEngine.Quaternion[] leftLegPartsRotation;
    private UnityEngine.Quaternion[] headPartsRotation_A;
    private UnityEngine.Quaternion[] headPartsRotation_B;
    public Clothing.UnlockType unlockType;
    /// <summary>
    /// Overwritten in Awake with the object's starting layer, then reapplied to the whole hierarchy
    /// by Recycle.
    /// </summary>
    public int defaultLayer;
    public float baseArmorStat;
    public float baseSpeedStat;
    /// <summary>
    /// ActualArmor returns this at armorStat 10; larger stats go above it because that
    /// interpolation is unclamped.
    /// </summary>
    public static float maxArmor = 0.5f;
    public GameObject worldModel;
    public Sprite thumbnailImg;
    public bool isStarterItem;
    /// <summary>
    /// Distance along the part's local up added to head pieces when Rig is called with
    /// verticalOffset true.
    /// </summary>
    public float headVerticalOffset;

    [System.Serializable]
    public partial class ClothingComboDescriptor
    {
        /// <summary>
        /// Per-item entries; index 0 supplies the combo's Id and the root pose of the world model.
        /// </summary>
        public Clothing.ClothingDescriptor[] clothingParts;
        public Clothing.Type type;
        public Rarity rarity;
        public int headDescriptorIndex;
        public int bodyDescriptorIndex;
        public int legsDescriptorIndex;
        public int feetDescriptorIndex;
        public float armorStat;
        public float speedStat;
        public int worldCounterpartId;
        /// <summary>
        /// Derived values filled in by Generate from armorStat and speedStat through ActualArmor
        /// and ActualSpeed.
        /// </summary>
        public float _actualArmor;
        public float _actualSpeed;

        /// <summary>
        /// Treats a descriptor with a null or zero-length part array the same as a null descriptor.
        /// </summary>
        public static bool IsNullOrEmpty(Clothing.ClothingComboDescriptor desc)
        {
            if (desc == null)
                return true;
            if (desc.clothingParts == null)
                return true; 
            if (desc.clothingParts.Length == 0)
                return true;
            return false; 
        }

        // We don't currently have a good id system for clothing,
        // so we are using the first clothing part.
        public string Id()
        {
            // Returns an empty string instead of throwing when there is no usable first part.
            if (clothingParts == null ||
                clothingParts.Length == 0 ||
                clothingParts[0] == null)
                return string.Empty; 
            return clothingParts[0].id;
        }
    }

    [System.Serializable]
    public partial class ClothingDescriptor
    {
    public string id;
    public Clothing.Type type;
    public float armorStat;
    public float speedStat;

    }

    /// <summary>
    /// An id counts as unlocked only when its PlayerPrefs integer is exactly 1; a missing key reads
    /// as 0.
    /// </summary>
    public static bool IsIdUnlocked(string id)
    {
        if (PlayerPrefs.GetInt(id, 0) == 1)
            return true;
        return false;
    }
    /// <summary>
    /// Stores 1, the only value IsIdUnlocked accepts.
    /// </summary>
    public static void UnlockId(string id)
    {
        PlayerPrefs.SetInt(id, 1);
    }
    /// <summary>
    /// Deleting the key makes IsIdUnlocked read the default 0 again.
    /// </summary>
    public static void LockId(string id)
    {
        if (PlayerPrefs.HasKey(id))
            PlayerPrefs.DeleteKey(id);
    }

    public bool IsUnlocked()
    {
        return IsIdUnlocked(id);
    }

    /// <summary>
    /// Writes the same key and value as UnlockId(id).
    /// </summary>
    public void Unlock()
    {
        PlayerPrefs.SetInt(id, 1);
    }

    /// <summary>
    /// Maps level 0..5 linearly onto 0..3 with both ends clamped. For example, level 2 is 0.4 of
    /// the way, so 1.2; level 7 gives 3 and negative levels give 0. SpeedBonus and CapacityBonus
    /// use the same formula.
    /// </summary>
    public static float ArmorBonus(int level)
    {
        return Mathf.Lerp(0f, 3f, Mathf.InverseLerp(0f, 5f, level));
    }

    public static float SpeedBonus(int level)
    {
        return Mathf.Lerp(0f, 3f, Mathf.InverseLerp(0f, 5f, level));
    }

    public static float CapacityBonus(int level)
    {
        return Mathf.Lerp(0f, 3f, Mathf.InverseLerp(0f, 5f, level));
    }

    /// <summary>
    /// Maps armorStat -10..10 onto 0..maxArmor without clamping: 0 gives 0.25, 4 gives 0.35, 10
    /// gives 0.5 and 20 gives 0.75, while stats below -10 come out negative.
    /// </summary>
    public static float ActualArmor(float armorStat)
    {
        return Mathf.LerpUnclamped(0f, maxArmor, (armorStat + 10f) / 20f);
    }

    /// <summary>
    /// Clamped mapping of speedStat -10..10 onto a 0.75..1.25 multiplier: -4 is 0.3 of the way, so
    /// 0.9, and 0 gives 1.0.
    /// </summary>
    public static float ActualSpeed(float speedStat)
    {
        float a = Mathf.InverseLerp(-10f, 10f, speedStat);
        return Mathf.Lerp(0.75f, 1.25f, a);
    }

    public static float ActualVisibility(float visibilityStat)
    {
        float a = Mathf.InverseLerp(-10f, 10f, 0f);
        return Mathf.Lerp(0.75f, 1.25f, a);
    }

    /// <summary>
    /// Chooses among the four armor slots, each weighted 1, through Util.WeightedChoice.
    /// </summary>
    public static Clothing.Type RandomArmorType(bool baseItemsOnly)
    {
        if (baseItemsOnly)
            return Util.WeightedChoice(new float[] { 1f, 1f, 1f, 1f }, new Clothing.Type[]
            {
        Clothing.Type.SHOES,
        Clothing.Type.LEG_ARMOR,
        Clothing.Type.HEAD_ARMOR,
        Clothing.Type.BODY_ARMOR
            });

        return Util.WeightedChoice(new float[] { 1f, 1f, 1f, 1f }, new Clothing.Type[]
        {
          Clothing.Type.SHOES,
          Clothing.Type.LEG_ARMOR,
          Clothing.Type.HEAD_ARMOR,
          Clothing.Type.BODY_ARMOR
        });
    }

    /// <summary>
    /// Snapshots each piece's local transform while every piece still sits under this object,
    /// before Rig moves it.
    /// </summary>
    private void Awake()
    {
        this.defaultLayer = base.gameObject.layer;

        this.bodyPartsScale = new Vector3[this.bodyParts.Length];
        this.rightArmPartsScale = new Vector3[this.rightArmParts.Length];
        this.leftArmPartsScale = new Vector3[this.leftArmParts.Length];
        this.rightLegPartsScale = new Vector3[this.rightLegParts.Length];
        this.leftLegPartsScale = new Vector3[this.leftLegParts.Length];
        this.headPartsScale_A = new Vector3[this.headParts_A.Length];
        this.headPartsScale_B = new Vector3[this.headParts_B.Length];
        for (int i = 0; i < this.bodyParts.Length; i++)
        {
            this.bodyPartsScale[i] = this.bodyParts[i].transform.localScale;
        }
        for (int i = 0; i < this.rightArmParts.Length; i++)
        {
            this.rightArmPartsScale[i] = this.rightArmParts[i].transform.localScale;
        }
        for (int i = 0; i < this.leftArmParts.Length; i++)
        {
            this.leftArmPartsScale[i] = this.leftArmParts[i].transform.localScale;
        }
        for (int i = 0; i < this.rightLegParts.Length; i++)
        {
            this.rightLegPartsScale[i] = this.rightLegParts[i].transform.localScale;
        }
        for (int i = 0; i < this.leftLegParts.Length; i++)
        {
            this.leftLegPartsScale[i] = this.leftLegParts[i].transform.localScale;
        }
        for (int i = 0; i < this.headParts_A.Length; i++)
        {
            this.headPartsScale_A[i] = this.headParts_A[i].transform.localScale;
        }
        for (int i = 0; i < this.headParts_B.Length; i++)
        {
            this.headPartsScale_B[i] = this.headParts_B[i].transform.localScale;
        }
        this.bodyPartsPosition = new Vector3[this.bodyParts.Length];
        this.rightArmPartsPosition = new Vector3[this.rightArmParts.Length];
        this.leftArmPartsPosition = new Vector3[this.leftArmParts.Length];
        this.rightLegPartsPosition = new Vector3[this.rightLegParts.Length];
        this.leftLegPartsPosition = new Vector3[this.leftLegParts.Length];
        this.headPartsPosition_A = new Vector3[this.headParts_A.Length];
        this.headPartsPosition_B = new Vector3[this.headParts_B.Length];
        for (int i = 0; i < this.bodyParts.Length; i++)
        {
            this.bodyPartsPosition[i] = this.bodyParts[i].transform.localPosition;
        }
        for (int i = 0; i < this.rightArmParts.Length; i++)
        {
            this.rightArmPartsPosition[i] = this.rightArmParts[i].transform.localPosition;
        }
        for (int i = 0; i < this.leftArmParts.Length; i++)
        {
            this.leftArmPartsPosition[i] = this.leftArmParts[i].transform.localPosition;
        }
        for (int i = 0; i < this.rightLegParts.Length; i++)
        {
            this.rightLegPartsPosition[i] = this.rightLegParts[i].transform.localPosition;
        }
        for (int i = 0; i < this.leftLegParts.Length; i++)
        {
            this.leftLegPartsPosition[i] = this.leftLegParts[i].transform.localPosition;
        }
        for (int i = 0; i < this.headParts_A.Length; i++)
        {
            this.headPartsPosition_A[i] = this.headParts_A[i].transform.localPosition;
        }
        for (int i = 0; i < this.headParts_B.Length; i++)
        {
            this.headPartsPosition_B[i] = this.headParts_B[i].transform.localPosition;
        }
        this.bodyPartsRotation = new Quaternion[this.bodyParts.Length];
        this.rightArmPartsRotation = new Quaternion[this.rightArmParts.Length];
        this.leftArmPartsRotation = new Quaternion[this.leftArmParts.Length];
        this.rightLegPartsRotation = new Quaternion[this.rightLegParts.Length];
        this.leftLegPartsRotation = new Quaternion[this.leftLegParts.Length];
        this.headPartsRotation_A = new Quaternion[this.headParts_A.Length];
        this.headPartsRotation_B = new Quaternion[this.headParts_B.Length];
        for (int i = 0; i < this.bodyParts.Length; i++)
        {
            this.bodyPartsRotation[i] = this.bodyParts[i].transform.localRotation;
        }
        for (int i = 0; i < this.rightArmParts.Length; i++)
        {
            this.rightArmPartsRotation[i] = this.rightArmParts[i].transform.localRotation;
        }
        for (int i = 0; i < this.leftArmParts.Length; i++)
        {
            this.leftArmPartsRotation[i] = this.leftArmParts[i].transform.localRotation;
        }
        for (int i = 0; i < this.rightLegParts.Length; i++)
        {
            this.rightLegPartsRotation[i] = this.rightLegParts[i].transform.localRotation;
        }
        for (int i = 0; i < this.leftLegParts.Length; i++)
        {
            this.leftLegPartsRotation[i] = this.leftLegParts[i].transform.localRotation;
        }
        for (int i = 0; i < this.headParts_A.Length; i++)
        {
            this.headPartsRotation_A[i] = this.headParts_A[i].transform.localRotation;
        }
        for (int i = 0; i < this.headParts_B.Length; i++)
        {
            this.headPartsRotation_B[i] = this.headParts_B[i].transform.localRotation;
        }
    }

    public string Id()
    {
        return id;
    }

    public static Clothing CreateFromDescriptor(Clothing.ClothingDescriptor descriptor)
    {
        return null;
    }

    /// <summary>
    /// Builds a new parentless GameObject that holds the world model of every item in the
    /// descriptor, each as a child at identity local pose. Returns null for a null or empty
    /// descriptor.
    /// </summary>
    public static UnityEngine.GameObject CreateWorldModelFromDescriptor(
        Clothing.ClothingComboDescriptor descriptor)
    {
        if (descriptor == null ||
            descriptor.clothingParts == null ||
            descriptor.clothingParts.Length == 0)
            return null;

        // A pooled clothing instance is created only to read its transform and worldModel, then
        // recycled straight away; the root copies the first item's position, rotation and scale.
        var first = PrefabFactory.Instance.CreateClothingPrefab(
            descriptor.clothingParts[0].id).GetComponent<Clothing>();
        var result = new GameObject(string.Format("WorldModel_{0}",
            descriptor.type.ToString()));
        result.transform.position = first.transform.position;
        result.transform.rotation = first.transform.rotation;
        result.transform.localScale = first.transform.localScale;

        if (first.worldModel != null)
        {
            var model = GameObject.Instantiate(first.worldModel);
            model.transform.SetParent(result.transform);
            model.transform.localScale = Vector3.one;
            model.transform.localRotation = Quaternion.identity;
            model.transform.localPosition = Vector3.zero;
        }
        first.Recycle();

        // Remaining items add their world models under the same root; an item without a worldModel
        // adds nothing but is still created and recycled.
        for (int i = 1; i < descriptor.clothingParts.Length; ++i)
        {
            var next = PrefabFactory.Instance.CreateClothingPrefab(
                descriptor.clothingParts[i].id).GetComponent<Clothing>();
            if (next.worldModel != null)
            {
                var model = GameObject.Instantiate(next.worldModel);
                model.transform.SetParent(result.transform);
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
            }
            next.Recycle();
        }

        return result;
    }

    /// <summary>
    /// Rebuilds comboDescriptor as a single-item combo from this item's own id, type and base
    /// stats.
    /// </summary>
    public void Generate()
    {
        Clothing.Type loot_gen_type = this.type;
        // Belts count as leg armor, and gloves and jackets count as body armor, for the combo's
        // type; every other type passes through unchanged. The part descriptor keeps the original
        // type.
        switch (this.type)
        {
          case Clothing.Type.LEG_ARMOR:
          case Clothing.Type.BELT:
            loot_gen_type = Clothing.Type.LEG_ARMOR;
            break;
          case Clothing.Type.GLOVES:
          case Clothing.Type.BODY_ARMOR:
          case Clothing.Type.JACKET:
            loot_gen_type = Clothing.Type.BODY_ARMOR;
            break;
        }
        this.comboDescriptor = new Clothing.ClothingComboDescriptor();
        this.comboDescriptor.rarity = this.rarity;
        this.comboDescriptor.type = loot_gen_type;
        this.comboDescriptor.armorStat = this.baseArmorStat;
        this.comboDescriptor.speedStat = this.baseSpeedStat;
        List<Clothing.ClothingDescriptor> list = new List<Clothing.ClothingDescriptor>();
        Clothing.ClothingDescriptor clothingDescriptor = new Clothing.ClothingDescriptor();
        clothingDescriptor.id = this.id;
        clothingDescriptor.type = this.type;
        clothingDescriptor.armorStat = this.baseArmorStat;
        clothingDescriptor.speedStat = this.baseSpeedStat;
        list.Add(clothingDescriptor);
        this.comboDescriptor.clothingParts = list.ToArray();
        // With baseArmorStat 4 and baseSpeedStat 0 this stores 0.35 armor and a 1.0 speed
        // multiplier.
        this.comboDescriptor._actualArmor = Clothing.ActualArmor(this.comboDescriptor.armorStat);
        this.comboDescriptor._actualSpeed = Clothing.ActualSpeed(this.comboDescriptor.speedStat);
    }

    /// <summary>
    /// Fits the item to a character. Pieces whose male flag matches go onto the given transforms at
    /// identity local pose, the rest are hidden, and this object itself is parented to bodyParent
    /// last. A null parent leaves that group of pieces untouched.
    /// </summary>
    public void Rig(
        Transform headParent,
        Transform headParent_A,
        Transform headParent_B,
        Transform bodyParent,
        Transform rightArmParent,
        Transform leftArmParent,
        Transform rightLegParent,
        Transform leftLegParent,
        bool male,
        bool purgeExistingItems,
        bool verticalOffset = false)
    {
        // Shadow casting is turned off on every mesh under this object before any piece moves, so
        // pieces that end up on other transforms keep it off.
        foreach (var renderer in GetComponentsInChildren<MeshRenderer>())
        {
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        // When purging is requested, every clothing of the same type already under bodyParent is
        // recycled; nothing is purged when bodyParent is null.
        if (purgeExistingItems && bodyParent != null)
        {
            foreach (var clothes in bodyParent.GetComponentsInChildren<Clothing>())
            {
                if (clothes.type == this.type)
                    clothes.Recycle();
            }
        }

        RigParts(bodyParent, bodyParts, male);
        RigParts(rightArmParent, rightArmParts, male);
        RigParts(leftArmParent, leftArmParts, male);
        RigParts(rightLegParent, rightLegParts, male);
        RigParts(leftLegParent, leftLegParts, male);

        RigHeadParts(headParent, headParent_A, headParts_A, male, verticalOffset);
        // B head pieces are hidden here regardless of sex.
        foreach (var part in headParts_B)
        {
            part.gameObject.SetActive(false);
        }

        // Parenting happens after the pieces have already moved off this object onto their limb
        // and head transforms.
        this.gameObject.transform.SetParent(bodyParent);
    }

    private void RigHeadParts(
        Transform headTransform,
        Transform specificTransform,
        ClothingPart[] parts,
        bool male,
        bool verticalOffset)
    {
        // Both transforms must be non-null, or no head piece is touched.
        if (headTransform == null || specificTransform == null)
            return;

        foreach (var part in parts)
        {
            if (part.male == male)
            {
                part.gameObject.SetActive(true);
                // Parenting to the head and zeroing the local pose puts the piece exactly at the
                // head, optionally raised by headVerticalOffset. Reparenting with
                // worldPositionStays true then keeps that world pose while the piece follows
                // specificTransform's parent instead of the head.
                part.transform.SetParent(headTransform);
                part.transform.localScale = Vector3.one;
                part.transform.localRotation = Quaternion.identity;
                part.transform.localPosition = Vector3.zero;
                if (verticalOffset)
                {
                    part.transform.localPosition
                        += (Vector3.up * this.headVerticalOffset);
                }

                part.transform.SetParent(
                    specificTransform.parent,
                    true);
            }
            else
            {
                part.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Attaches matching pieces at identity local pose under the parent and hides the others; a
    /// null parent returns before anything is shown or hidden.
    /// </summary>
    private void RigParts(Transform parentTransform, ClothingPart[] parts, bool male)
    {
        if (parentTransform == null)
            return;

        foreach (var part in parts)
        {

            if (part.male == male)
            {
                part.gameObject.SetActive(true);
                part.transform.SetParent(parentTransform);
                part.transform.localScale = Vector3.one;
                part.transform.localRotation = Quaternion.identity;
                part.transform.localPosition = Vector3.zero;
            }
            else
            {
                part.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Undoes Rig and returns the object to the pool. All pieces are shown again, including those
    /// hidden for the other sex and the B head pieces. Each is moved back under this object and
    /// given the local scale, position and rotation recorded in Awake.
    /// </summary>
    public void Recycle()
    {
        // Reparenting comes before the local values are restored, because local values are
        // relative to the new parent.
        foreach (ClothingPart clothingPart in this.bodyParts)
        {
            clothingPart.gameObject.SetActive(true);
            clothingPart.transform.SetParent(base.transform);
        }
        foreach (ClothingPart clothingPart2 in this.rightArmParts)
        {
            clothingPart2.gameObject.SetActive(true);
            clothingPart2.transform.SetParent(base.transform);
        }
        foreach (ClothingPart clothingPart3 in this.leftArmParts)
        {
            clothingPart3.gameObject.SetActive(true);
            clothingPart3.transform.SetParent(base.transform);
        }
        foreach (ClothingPart clothingPart4 in this.rightLegParts)
        {
            clothingPart4.gameObject.SetActive(true);
            clothingPart4.transform.SetParent(base.transform);
        }
        foreach (ClothingPart clothingPart5 in this.leftLegParts)
        {
            clothingPart5.gameObject.SetActive(true);
            clothingPart5.transform.SetParent(base.transform);
        }
        foreach (ClothingPart clothingPart6 in this.headParts_A)
        {
            clothingPart6.gameObject.SetActive(true);
            clothingPart6.transform.SetParent(base.transform);
        }
        foreach (ClothingPart clothingPart7 in this.headParts_B)
        {
            clothingPart7.gameObject.SetActive(true);
            clothingPart7.transform.SetParent(base.transform);
        }
        for (int i = 0; i < this.bodyParts.Length; i++)
        {
            this.bodyParts[i].transform.localScale = this.bodyPartsScale[i];
        }
        for (int i = 0; i < this.rightArmParts.Length; i++)
        {
            this.rightArmParts[i].transform.localScale = this.rightArmPartsScale[i];
        }
        for (int i = 0; i < this.leftArmParts.Length; i++)
        {
            this.leftArmParts[i].transform.localScale = this.leftArmPartsScale[i];
        }
        for (int i = 0; i < this.rightLegParts.Length; i++)
        {
            this.rightLegParts[i].transform.localScale = this.rightLegPartsScale[i];
        }
        for (int i = 0; i < this.leftLegParts.Length; i++)
        {
            this.leftLegParts[i].transform.localScale = this.leftLegPartsScale[i];
        }
        for (int i = 0; i < this.headParts_A.Length; i++)
        {
            this.headParts_A[i].transform.localScale = this.headPartsScale_A[i];
        }
        for (int i = 0; i < this.headParts_B.Length; i++)
        {
            this.headParts_B[i].transform.localScale = this.headPartsScale_B[i];
        }
        for (int i = 0; i < this.bodyParts.Length; i++)
        {
            this.bodyParts[i].transform.localPosition = this.bodyPartsPosition[i];
        }
        for (int i = 0; i < this.rightArmParts.Length; i++)
        {
            this.rightArmParts[i].transform.localPosition = this.rightArmPartsPosition[i];
        }
        for (int i = 0; i < this.leftArmParts.Length; i++)
        {
            this.leftArmParts[i].transform.localPosition = this.leftArmPartsPosition[i];
        }
        for (int i = 0; i < this.rightLegParts.Length; i++)
        {
            this.rightLegParts[i].transform.localPosition = this.rightLegPartsPosition[i];
        }
        for (int i = 0; i < this.leftLegParts.Length; i++)
        {
            this.leftLegParts[i].transform.localPosition = this.leftLegPartsPosition[i];
        }
        for (int i = 0; i < this.headParts_A.Length; i++)
        {
            this.headParts_A[i].transform.localPosition = this.headPartsPosition_A[i];
        }
        for (int i = 0; i < this.headParts_B.Length; i++)
        {
            this.headParts_B[i].transform.localPosition = this.headPartsPosition_B[i];
        }
        for (int i = 0; i < this.bodyParts.Length; i++)
        {
            this.bodyParts[i].transform.localRotation = this.bodyPartsRotation[i];
        }
        for (int i = 0; i < this.rightArmParts.Length; i++)
        {
            this.rightArmParts[i].transform.localRotation = this.rightArmPartsRotation[i];
        }
        for (int i = 0; i < this.leftArmParts.Length; i++)
        {
            this.leftArmParts[i].transform.localRotation = this.leftArmPartsRotation[i];
        }
        for (int i = 0; i < this.rightLegParts.Length; i++)
        {
            this.rightLegParts[i].transform.localRotation = this.rightLegPartsRotation[i];
        }
        for (int i = 0; i < this.leftLegParts.Length; i++)
        {
            this.leftLegParts[i].transform.localRotation = this.leftLegPartsRotation[i];
        }
        for (int i = 0; i < this.headParts_A.Length; i++)
        {
            this.headParts_A[i].transform.localRotation = this.headPartsRotation_A[i];
        }
        for (int i = 0; i < this.headParts_B.Length; i++)
        {
            this.headParts_B[i].transform.localRotation = this.headPartsRotation_B[i];
        }
        // Restores the layer captured in Awake on the whole hierarchy, undoing any layer applied
        // while the item was worn.
        Util.SetLayerRecursively(base.gameObject, this.defaultLayer);
        // Handing the object back to the pool is the last step, after every piece is back in this
        // hierarchy.
        ObjectPoolManager.DestroyPooled(base.gameObject);
    }

    /// <summary>
    /// Orientation for showing the item in a slot: head armor gets 8 degrees pitch and -45 yaw, and
    /// every other type is tipped 90 degrees about X.
    /// </summary>
    public Quaternion SlotRotation()
    {
        if (this.type == Clothing.Type.HEAD_ARMOR)
        {
            return Quaternion.Euler(8f, -45f, 0f);
        }
        return Quaternion.Euler(90f, 0f, 0f);
    }

    /// <summary>
    /// The clothing slot. The four armor slots come first; COUNT means "any type".
    /// </summary>
    public enum Type
    {
        HEAD_ARMOR,
        BODY_ARMOR,
        LEG_ARMOR,
        SHOES,
        SHIRT,
        HAT,
        BACKPACK,
        BELT,
        GLOVES,
        JACKET,
        MASK,
        COUNT
    }

    /// <summary>
    /// How an item is unlocked in the clothing panel.
    /// </summary>
    public enum UnlockType
    {
        LOOTBOX,
        FACEBOOK_LIKE,
        TWITTER_FOLLOW,
        RATE_US,
        YOUTUBE_SUBSCRIBE,
        SHARE_SOCIAL
    }
}
