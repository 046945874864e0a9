/*
 * Loads the player's match history from a web service and fills a UITable with one history_friends
 * row per opponent. getHistory fetches only while __needUpdate is set; historyHasChanged raises it
 * and a fetch clears it, so reopening keeps the existing rows. parseHistory replaces earlier rows,
 * fills each row's labels and photo, then repositions the table.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class PopupMultiLeadboardUICtrl : PopupStandardUICtrl {

	public UITable table;

	protected ArrayList goList;
	
	protected bool __needUpdate = true;
	
	public GameObject loading;
	
	public void getHistory()
	{
		if( __needUpdate)
		{
			showLoading();
			
			string id = ScoreloopManager.getInstance().getPlayerId();
			// Outside Android and iPhone, MultiUICtrl.USER_ID replaces the player id.
			if( Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
			{
				id = MultiUICtrl.USER_ID;
			}
				
			string url = "http://www.gameservices.example/services/get_player_history.php?id_user=" + id;
			HTTPManager.getInstance().doGet( url, HTTPManager.HTTPReturnType.TEXT, parseHistory);
			
			// Cleared when the request is sent, not when it answers, so nothing is fetched again
			// until historyHasChanged.
			__needUpdate = false;
		}
	}
	
	protected void updateTable()
	{
		table.Reposition();
	}
	
	protected void parseHistory( object _obj)
	{
		hideLoading();
		
		// The rows of an earlier load are destroyed first.
		if( goList != null)
			destroyEntries();
		else
			goList = new ArrayList();
		
		XmlDocument xml = new XmlDocument();
		xml.LoadXml((string)_obj);
		// Each child of "answer" must carry all five attributes read below, or the lookup throws;
		// the nickname and image URL are URL-unescaped.
		XmlNode noeud = xml.SelectSingleNode("answer");
		GameObject prefab = (GameObject)Resources.Load( "history_friends");
		
		foreach( XmlNode node in noeud.ChildNodes)
		{
			XmlAttributeCollection attrs = node.Attributes;
			string idOppo = attrs.GetNamedItem( "idOpponent").Value;
			string name = WWW.UnEscapeURL( attrs.GetNamedItem( "opponentNickname").Value);
			string mine = attrs.GetNamedItem( "myScore").Value;
			string oppo = attrs.GetNamedItem( "opponentScore").Value;
			string photo = WWW.UnEscapeURL( attrs.GetNamedItem( "opponentImgUrl").Value);
			
			GameObject go = NGUITools.AddChild( table.gameObject, prefab);
			
			go.gameObject.name = idOppo;
			
			foreach( Component child in go.GetComponentsInChildren<Component>())
			{
				if( child is UILabel)
				{
					if( child.gameObject.name.Equals("Name"))
					{
						((UILabel)child).text = name;
					}
					else if( child.gameObject.name.Equals("Victory"))
					{
						((UILabel)child).text = mine;
					}
					else if( child.gameObject.name.Equals("Defeat"))
					{
						((UILabel)child).text = oppo;
					}
				}
				else if( child is UIUserPicture)
				{
					if( child.gameObject.name.Equals("Photo"))
					{
						UIUserPicture picture = (UIUserPicture)child;
						// The nickname is also the texture cache key. A cached picture loads at
						// once; otherwise the default avatar shows and the photo is fetched only
						// when its URL is non-empty.
						picture.userId = name;
						if( UserTextureHolder.GetInstance().containTexture(name))
						{
							picture.loadTexture();
						}
						else
						{
							picture.setTexture( UserTextureHolder.GetInstance().getTexture( "default_avatar"));
							if( !photo.Equals( string.Empty))
							{
								picture.getTexture( photo);
							}
						}
					}
				}
			}
			
			goList.Add( go);
		}
		
		table.Reposition();
	}
	
	public void historyHasChanged()
	{
		__needUpdate = true;
	}
	
	protected void destroyEntries()
	{
		foreach( GameObject obj in goList)
		{
			// Destroy is deferred to frame end, but the list is emptied right away.
			Object.Destroy( obj);
		}
		
		goList.Clear();
	}
	
	public void showLoading()
	{
		NGUITools.SetActive( loading, true);
		loading.SendMessage( "OnActivate", true);
	}
	
	public void hideLoading()
	{
		if( loading.activeInHierarchy)
		{
			loading.SendMessage( "OnActivate", false);
		}
	}
}
