using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.playGenesis.VkUnityPlugin;

public class AvatarDownloadQuery 
{
    public enum Status {NotStarted, InProgress, Completed, Canceled};

    public delegate void OnQueryDownloadComplete();
    public OnQueryDownloadComplete onQueryDownloadComplete;

    public struct QueryElement
    {
        public string url;
        public Image image;
    }

    private List<QueryElement> query = new List<QueryElement>();

    private int counter;
    private Status status = Status.NotStarted;

    public void ClearQuery()
    {
        status = Status.NotStarted;
        query.Clear();
    }

    public void AddToQuery(QueryElement e)
    {
        query.Add(e);
    }

    public void Run(MonoBehaviour mb)
    {
        if (status == Status.InProgress)
            return;

        status = Status.InProgress;
        counter = 0;
        mb.StartCoroutine( Update() );
    }

    public void Stop(MonoBehaviour mb)
    {
        status = Status.Canceled;
        counter = 0;
        mb.StopCoroutine( Update() );
    }

    public IEnumerator Update() 
    {
        if (status == Status.Completed || status == Status.Canceled || status == Status.NotStarted)
        {
            yield break;
        }

        if (status == Status.InProgress)
        {
            while (counter < query.Count)
            {
                WWW www = new WWW(query[counter].url);
                yield return www;

                if (status == Status.Canceled)
                {
                    yield break;
                }

                if ( string.IsNullOrEmpty(www.error) )
                {
                    Sprite spr = Sprite.Create(www.texture, new Rect (0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
                    query[counter].image.sprite = spr;
                }
                else
                {
                    query[counter].image.sprite = null;
                }

                ++counter;
            }

            status = Status.Completed;
            if (onQueryDownloadComplete != null)
                onQueryDownloadComplete();
        }
        
        yield break;
    }
}
