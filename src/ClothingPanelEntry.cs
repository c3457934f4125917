/*
 * Shows one clothing item as a 3D preview inside a panel cell. Populate copies the item's world
 * model, centers and scales it in the cell, turns off its shadows, moves it to the UI layer, and
 * sets the lock badge and rarity colors. Update hides the cell's contents while it is scrolled far
 * outside the scroll rect. Select highlights the cell and asks the owning ClothingPanel to scroll
 * to it. Unlock marks the item unlocked and runs Populate again so the lock state is read again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ClothingPanelEntry : MonoBehaviour {
    private Image lockIconImage;
    public UnityEngine.Transform clothingParentTransform;
    public UnityEngine.Transform centerTransform;
    public int index;
    public string id;
    private float lastY;
    private bool locked;
    public Clothing.UnlockType unlockType;
    public Clothing.Type type;
    public UnityEngine.Vector3 itemRotation;
    public ClothingPanel clothingPanel;
    public RectTransform scrollRect;
    public GameObject contents;
    public Image mainImage;
    public GameObject border;
    public Transform scalerTransform;
    public float scalingFactor;
    public GameObject lockObject;
    public GameObject locked_facebook;
    public GameObject locked_rate;
    public GameObject locked_share;
    public GameObject locked_twitter;
    public GameObject locked_youtube;
    public Color[] rarityColors = new Color[0];
    public Image rarityBackground;
    public Image rarityForeground;
    public GameObject selectedImage;
    private bool shouldShow;


    void Update() {
        // Visibility is checked again only after the entry has moved more than 0.1 world units
        // vertically since the last check; lastY starts at 0. The entry counts as shown while its
        // local y in the scroll rect is within 0.7 of the rect's height, on either side of the
        // rect's origin. For example, a height of 500 shows entries within ±350.
        if( Mathf.Abs( lastY - transform.position.y ) > 0.1f ) {
            shouldShow = Mathf.Abs( scrollRect.InverseTransformPoint( transform.position ).y ) <= scrollRect.rect.height * 0.7f;
            // Comparing against contents.activeSelf skips the SetActive calls when nothing has
            // changed.
            if( shouldShow != contents.activeSelf ) {
                contents.SetActive( shouldShow );     
                mainImage.enabled = shouldShow;
                centerTransform.gameObject.SetActive( shouldShow ); 
                border.SetActive( shouldShow );                
            }
            lastY = transform.position.y;
        }        
    }

    public void Populate(string clothingId, int index) {        
        
        if( lockIconImage == null ) {
            // The lock icon is found once by its object name among lockObject and its descendants,
            // then cached for any later repopulation.
            foreach(Transform child in lockObject.GetComponentsInChildren<Transform>() ) {
                if( string.Equals( child.name, "LockIcon" ) ) {
                    lockIconImage = child.GetComponent<Image>();
                    break;
                }
            }
        }

        this.index = index;

        GameObject newItem = PrefabFactory.Instance.CreateClothingPrefab(clothingId);
        // When the factory returns nothing, the whole entry is removed instead of being left
        // empty.
        if(newItem == null) {
            Destroy( gameObject );
            return;
        }

        Clothing clothing = newItem.GetComponent<Clothing>();
        if(clothing == null || clothing.worldModel == null) {
            ObjectPoolManager.DestroyPooled( newItem );
            Destroy( gameObject );
            return;
        }

        // Only this copy of the world model stays in the cell; the factory item itself is recycled
        // at the end of Populate.
        GameObject wrapper = Instantiate<GameObject>( clothing.worldModel );

        // The scaler is reset to unit scale under the center, so the model is measured and
        // centered at full size before any scaling.
        scalerTransform.SetParent( centerTransform );
        scalerTransform.localScale = Vector3.one;
        scalerTransform.localPosition = Vector3.zero;
        scalerTransform.localRotation = Quaternion.identity;

        // The clothing parent is moved from under the scaler to the center's parent for the same
        // reason.
        clothingParentTransform.SetParent( centerTransform.parent );
        clothingParentTransform.localPosition = Vector3.zero;
        wrapper.transform.SetParent( clothingParentTransform );
        wrapper.transform.localPosition = Vector3.zero;
        wrapper.transform.localRotation = Quaternion.identity;

        wrapper.transform.localScale = Vector3.one;
        
        // Get bounds         
        Bounds bounds = new Bounds();
        bool initialBound = true;
        // Takes the union of the world bounds of active mesh renderers only. If none is active,
        // bounds keeps its default center at the world origin.
        foreach (MeshRenderer renderer in wrapper.GetComponentsInChildren<MeshRenderer>()){

            if(!renderer.gameObject.activeSelf) continue;

            if(initialBound){
                bounds = renderer.bounds;
                initialBound = false;
            } else {
                bounds.Encapsulate( renderer.bounds );
            } 
        }   

        // Move parent so center is well centered
        Vector3 offset = centerTransform.position - bounds.center;
        // Shifts the parent so the bounds center lands on centerTransform. For example, a center
        // at (0, 5, 0) and a bounds center at (0, 5.4, 0) move the parent down 0.4.
        clothingParentTransform.position = clothingParentTransform.position + offset;

        // The reparent keeps the world position, so scaling by scalingFactor grows or shrinks the
        // model around the scaler, which sits at centerTransform, and the model stays centered.
        clothingParentTransform.SetParent( scalerTransform, true );
        scalerTransform.localScale = Vector3.one*scalingFactor;

        //Turn off shadows
        foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>()){
            renderer.receiveShadows = false;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        Util.SetLayerRecursively( wrapper.gameObject,LayerMask.NameToLayer("UI") );

        // Determine if our item is unlocked
        if(clothing.IsUnlocked()) {
            lockObject.SetActive(false);
            locked = false;
        } else {
            // All social badges and the lock icon are hidden first, so at most one of them is
            // shown by the switch below, whatever a previous populate left visible.
            lockObject.SetActive(true);
            locked = true;

            if(locked_facebook != null) {
                locked_facebook.SetActive( false );
            }

            if(locked_rate != null) {
                locked_rate.SetActive( false );
            }

            if(locked_share != null) {
                locked_share.SetActive( false );
            }

            if(locked_twitter != null) {
                locked_twitter.SetActive( false );
            }

            if(locked_youtube != null) {
                locked_youtube.SetActive( false );
            }

            if(lockIconImage != null) {
                lockIconImage.gameObject.SetActive( false );
            }

            switch(clothing.unlockType) {
            case Clothing.UnlockType.FACEBOOK_LIKE:
                if(locked_facebook != null) {
                    locked_facebook.SetActive( true );
                }
                break;
            case Clothing.UnlockType.TWITTER_FOLLOW:
                if(locked_twitter != null) {
                    locked_twitter.SetActive( true );
                }
                break;
            case Clothing.UnlockType.RATE_US:
                if(locked_rate != null) {
                    locked_rate.SetActive( true );
                }
                break;
            case Clothing.UnlockType.YOUTUBE_SUBSCRIBE:
                if(locked_youtube != null) {
                    locked_youtube.SetActive( true );
                }
                break;
            case Clothing.UnlockType.SHARE_SOCIAL:
                if(locked_share != null) {
                    locked_share.SetActive( true );
                }
                break;
            case Clothing.UnlockType.LOOTBOX:
            // LOOTBOX, and any unlock type without its own case, shows the generic lock icon.
            default:
                if(lockIconImage != null) {
                    lockIconImage.gameObject.SetActive( true );
                }
                break;
            }
        }

        // Apply background color based on rarity
        this.id = clothingId;
        this.type = clothing.type;
        this.unlockType = clothing.unlockType;

        Deselect();

        // A color is picked by the rarity's enum value only when the array is long enough;
        // otherwise the previous colors stay.
        if( (int)clothing.rarity < rarityColors.Length ) {
            rarityBackground.color = rarityColors[ (int)clothing.rarity ];
            rarityForeground.color = rarityColors[ (int)clothing.rarity ];
        }

        // Items unlocked by anything other than a lootbox always get this fixed color, which
        // overrides the rarity color set just above.
        if( this.unlockType != Clothing.UnlockType.LOOTBOX ) {
            rarityBackground.color = new Color32(255, 224, 178, 255);
            rarityForeground.color = new Color32(255, 224, 178, 255);
        } 

        // Make sure rotation is still right
        scalerTransform.localRotation = Quaternion.Euler(this.itemRotation);
                
        clothing.Recycle();        
    }

    public void OnButtonPressed() {
    }

    /// <summary>
    /// Tints the lock icon reddish for about 0.1 seconds, then turns it back to white; the
    /// coroutine ends at once when there is no icon.
    /// </summary>
    IEnumerator BlinkLockIcon() {
        if(lockIconImage != null) {
            lockIconImage.color = new Color32(255, 150, 150, 255);
            yield return Util.WaitForSeconds(0.1f, 0.1f);            
            lockIconImage.color = Color.white;
        } else {
            yield break;
        }
    }

    public void Select() {
        selectedImage.SetActive( true );
        // index is the entry's position as given by the panel, and ScrollToIndex turns it into a
        // row.
        clothingPanel.ScrollToIndex( index );

    }

    public void Deselect() {
        selectedImage.SetActive( false );
    }

    public void Unlock() {       
        // Populate runs again with the same id and index, so IsUnlocked is read anew and the lock
        // badge updates.
        Clothing.UnlockId( id );
        Populate( id, index );
    }
}
