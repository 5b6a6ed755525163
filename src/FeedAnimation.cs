/*
 * Shows a food icon that flies between two points and then destroys itself. Awake shows the normal
 * icon, and Initialize switches to an attribute-specific icon only when foodKind is
 * FOOD_KIND_ATTRIBUTE.
 */
using UnityEngine;

public class FeedAnimation : MonoBehaviour {

	[SerializeField]
	private UISprite	_normalFoodIcon;			//FoodIconSpirte

	[SerializeField]
	private UISprite	_attributeFoodIcon;			//AttributeFoodIconSpirte

	private const string	ATTRIBUTE_ICON_FOOD = "Icon_Sim_Main_IconElementFood{0}";

	private const int		FOOD_KIND_ATTRIBUTE = 2;

	void Awake()
	{
		_normalFoodIcon.gameObject.SetActive( true );
		_attributeFoodIcon.gameObject.SetActive( false );
	}
	

	///<summary>
	///Initialize.
	///</summary>
	public void	Initialize( int foodKind, int attributeId )
	{
		if( foodKind == FOOD_KIND_ATTRIBUTE ) 
		{
			_normalFoodIcon.gameObject.SetActive( false );
			_attributeFoodIcon.gameObject.SetActive( true );

			_attributeFoodIcon.spriteName = string.Format( ATTRIBUTE_ICON_FOOD, attributeId );
		}
		return;
	}


	///<summary>
	/// Move foodImage.
	///</summary>
	public void MoveFood( Vector3 form, Vector3 to )
	{
		TweenPosition tp = (this.gameObject.GetComponent<TweenPosition>());
		// Set replaces any earlier onFinished handlers, so FeedReach destroys this object once the
		// tween ends.
		EventDelegate.Set( tp.onFinished, FeedReach );
		tp.from = form;
		tp.to = to;
		tp.PlayForward();
	}

	private void FeedReach()
	{
		Destroy( this.gameObject );
	}
}
