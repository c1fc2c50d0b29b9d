// Stand-in for Photon PUN classic's client and the Photon game server (served by no registry, not
// rebuilt): one client alone in its own room, so it is the master client, and an RPC to every client
// comes back from the server to this client's own view. Only the members that the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public bool isMine = true;

    // Inactive objects included; a destroyed one is gone.
    public static PhotonView Find(int viewID) =>
        Host.objects.Select(o => o.GetComponent<PhotonView>()).FirstOrDefault(view => view != null && view.viewID == viewID);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour behaviour in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
            foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC)))
                    Host.invoke(method, behaviour, parameters);
    }
}

public static class PhotonNetwork
{
    static int lastViewID = 1000;
    public static bool isMasterClient => true;
    public static int AllocateViewID() => ++lastViewID;
}

public enum PhotonTargets { AllViaServer }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonStream
{
    readonly List<object> data;
    int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = new List<object>(incomingData ?? new object[0]);
    }

    public bool isWriting { get; }
    public void SendNext(object obj) => data.Add(obj);
    public object ReceiveNext() => data[readIndex++];
    public object[] ToArray() => data.ToArray();
}

public struct PhotonMessageInfo { }
