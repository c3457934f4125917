/*
 * Shows the clothing equipped in one slot and a side-by-side comparison with a clothing pickup
 * passed to SetComparison. Populate records the equipped descriptor, sets its thumbnail and rarity
 * background, plays the equip sound and restarts a flash that Update fades out. SetComparison
 * fills the comparison thumbnail and background and switches the child animators' Active flag when
 * comparison starts or ends. It also sets arrow images for armor and speed against the equipped
 * descriptor. SelectComparedClothing triggers the pickup only for the pickup currently being
 * compared.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using static Clothing;

public partial class ClothingSlot : MonoBehaviour {
    public ClothingPickup currentComparisonPickup;
    public Clothing.ClothingComboDescriptor currentDescriptor;
    private UnityEngine.Animator[] animators;
    public Image[] armorStatImages = new Image[0];
    public Image[] speedStatImages = new Image[0];
    public CanvasGroup flash;
    public Color[] rarityColors = new Color[0];
    public Animator radialAnimator;
    public Image backgroundImage;
    public Image comparisonBackgroundImage;
    public Image selectedThumbnail;
    public Image comparisonThumbnail;
    public Transform clothingParentTransform;
    public Transform comparisonClothingParentTransform;
    public GameObject contents;
    public GameObject contents_comparison;


    private void Awake() {
        // Cached once; SetComparison sets the Active bool on each of them, including any on this
        // object itself.
        animators = GetComponentsInChildren<Animator>();
    }

    public void Populate( ClothingComboDescriptor withDescriptor ) {
        // Must have at least one clothing part
        if(withDescriptor == null || withDescriptor.clothingParts.Length == 0) { 
            return;
        }

        // Reset anim
        if(radialAnimator != null ) {
            // Clear is fired only when layer 0 is in the RadialFull state.
            if( radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull") ) {
                radialAnimator.SetTrigger("Clear");
            }
        }

        backgroundImage.gameObject.SetActive( true );
        // Starts at full alpha; Update fades it back toward zero.
        flash.alpha = 1f;

        SoundManager.PlaySound2D( GameSound.Gameplay_Equip_Clothing, 1f );

        if(contents != null ) {   
            ObjectPoolManager.DestroyPooled( contents.gameObject );
        }

        //Generate Thumbnail
        foreach( ClothingDescriptor descriptor in withDescriptor.clothingParts ) {

            // The thumbnail comes from the first part whose prefab has a Clothing component. That
            // prefab goes back to the pool at once, since only its sprite is kept.
            Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab( descriptor.id ).GetComponent<Clothing>();
            if(clothing != null ) {
                selectedThumbnail.sprite = clothing.thumbnailImg;
                selectedThumbnail.color = Color.white;
                ObjectPoolManager.DestroyPooled( clothing.gameObject );
                break;
            }
        }

        // Apply background color based on rarity
        if( (int)withDescriptor.rarity < rarityColors.Length ) {
            backgroundImage.color = rarityColors[ (int)withDescriptor.rarity ];
        }

        Util.SetLayerRecursively( clothingParentTransform.gameObject, LayerMask.NameToLayer("UI") );
        // Stored only after a successful populate, as the baseline for later stat comparisons.
        currentDescriptor = withDescriptor;
    }

    public void SetComparison( ClothingPickup forPickup ) {
        // Hide pickup stats
        if(forPickup == null ) {

            // Only animate if currently comparing
            if(currentComparisonPickup != null ) {
                foreach( var anim in animators ) {
                    anim.SetBool("Active", false );
                }
            }
            
        } else {

            // Stop comparing if it doesn't contain clothing
            if(forPickup.descriptor == null || forPickup.descriptor.clothingParts.Length == 0) {
                // Returns before currentComparisonPickup is updated, so any previous comparison
                // stays in place.
                return;
            }

            // Only animate if not already comparing
            if( currentComparisonPickup == null ) {
                foreach( var anim in animators ) {
                    anim.SetBool("Active", true );
                }
            }

            PurgeComparisonContents();

            foreach( ClothingDescriptor descriptor in forPickup.descriptor.clothingParts ) {

                Clothing clothing = PrefabFactory.Instance.CreateClothingPrefab( descriptor.id ).GetComponent<Clothing>();
                if(clothing != null ) {
                    comparisonThumbnail.sprite = clothing.thumbnailImg;
                    comparisonThumbnail.color = Color.white;
                    ObjectPoolManager.DestroyPooled( clothing.gameObject );
                    break;
                }
            }
            
            Util.SetLayerRecursively( comparisonClothingParentTransform.gameObject, LayerMask.NameToLayer("UI") );

            // Apply background color based on rarity
            if( (int)forPickup.descriptor.rarity < rarityColors.Length ) {
                comparisonBackgroundImage.color = rarityColors[ (int)forPickup.descriptor.rarity ];
            }

            // With no equipped descriptor the baseline is 0, so any positive stat shows as better.
            SetStatVisual( armorStatImages, currentDescriptor == null ? 0 : currentDescriptor.armorStat, forPickup.descriptor.armorStat);
            SetStatVisual( speedStatImages, currentDescriptor == null ? 0 : currentDescriptor.speedStat, forPickup.descriptor.speedStat);
        }

        currentComparisonPickup = forPickup;
    }

    public void PurgeComparisonContents(){
        if(contents_comparison != null ) {   
            ObjectPoolManager.DestroyPooled( contents_comparison.gameObject );
        }
    }

    void SetStatVisual( Image[] withImages, float oldStat, float newStat ) {
        // Expects three images ordered better, worse and equal, and shows exactly one of them; any
        // other length leaves them untouched. For example, old armor 2 and new armor 3 show image
        // 0.
        if( withImages.Length != 3 ) { return; }
        if( newStat > oldStat ) {
            Util.LogFormat("Setting stats for {0} BETTER",name );            
            withImages[0].enabled = true;
            withImages[1].enabled = false;
            withImages[2].enabled = false;

        } else if( newStat < oldStat ) {
            Util.LogFormat("Setting stats for {0} WORSE",name );
            withImages[0].enabled = false;
            withImages[1].enabled = true;
            withImages[2].enabled = false;
            
        } else {
            Util.LogFormat("Setting stats for {0} EQUAL",name );
            withImages[0].enabled = false;
            withImages[1].enabled = false;
            withImages[2].enabled = true;
        }
    }

    public void SelectComparedClothing( ClothingPickup referencePickup ) {
        // Acts only when the pickup passed in is the one being compared and a local player exists;
        // the player's Photon view id is passed to DoPickup.
        if( currentComparisonPickup != null && currentComparisonPickup == referencePickup && NetworkedPlayer.myPlayer != null ) {
            currentComparisonPickup.DoPickup( NetworkedPlayer.myPlayer.photonView.viewID );
        }
    }

    // Update is called once per frame
    void Update() {
        if( flash.alpha != 0 ) {
            // Lerping toward 0 by 5 × deltaTime each frame gives an exponential fade. At 60 fps it
            // drops about 8% per frame and leaves well under 1% after one second.
            flash.alpha = Mathf.Lerp( flash.alpha, 0, 5f*Time.deltaTime );
        }
    }

}
