/*
 * Downloads a list of images one after another in a coroutine, puts each result on its paired UI
 * Image, then fires a completion callback. Callers queue url and Image pairs with AddToQuery and
 * start the work with Run, passing the MonoBehaviour that hosts the coroutine. Stop and ClearQuery
 * end the work early by changing the shared status, which the coroutine rechecks after every
 * download.
 */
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

    /// <summary>
    /// Index of the next element to download; Run and Stop reset it to 0.
    /// </summary>
    private int counter;
    private Status status = Status.NotStarted;
    private IEnumerator routine;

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
        // While a run is active, a second call only returns. Elements added meanwhile are still
        // picked up, because the loop in Update rereads query.Count on each pass.
        if (status == Status.InProgress)
            return;

        status = Status.InProgress;
        counter = 0;
        if (routine != null)
            mb.StopCoroutine( routine );
        routine = Update();
        mb.StartCoroutine( routine );
    }

    public void Stop(MonoBehaviour mb)
    {
        status = Status.Canceled;
        counter = 0;
        if (routine != null)
            mb.StopCoroutine( routine );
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
                using WWW www = new WWW(query[counter].url);
                yield return www;

                // Status may have changed during the wait through Stop or ClearQuery. ClearQuery
                // also empties the list, so this check must come before query[counter] is read.
                if (status != Status.InProgress)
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
