/*
 * Builds, sends and queues JSON messages for the game server. Outgoing calls wrap a body in a
 * MsgData whose header carries the game id, the player's lord id and the message type, then pass
 * its JSON to NetManager. Incoming text arrives through MsgIsComing, is parsed and filtered by
 * game id, then placed on ReceiveQueue under a lock. PopUpMsg removes and ReadMsg peeks at the
 * oldest entry there. Handlers are kept per message type as multicast delegates and retrieved with
 * GetListener.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using cwbk_common;
using Newtonsoft.Json.Linq;
using System.Net.Sockets;
using System.Collections;

namespace Net_Message
{
    /// <summary>
    /// 消息响应管理
    /// </summary>
    public class MsgManager
    {
        public MsgManager()
        {
            dicListeners = new Dictionary<eMsgHeadDefine, MsgListener>();
            ReceiveQueue = new Queue<MsgData>();
        }

        public static MsgManager Instance = new MsgManager();

        public string Gameid = string.Empty;

        public delegate void MsgListener(MsgData data);
        /// <summary>
        /// 监听器字典，Key为Msgtype，Value为监听器
        /// </summary>
        private Dictionary<eMsgHeadDefine, MsgListener> dicListeners;
        /// <summary>
        /// Enqueue, Dequeue and Peek on this queue all run inside a lock on Lock_obj.
        /// </summary>
        private Queue<MsgData> ReceiveQueue;
        private System.Object Lock_obj = new System.Object();

        /// <summary>
        /// Clears registrations and pending messages but leaves the singleton usable, since both
        /// collections stay allocated.
        /// </summary>
        public void Destroy()
        {
            if (dicListeners != null)
                dicListeners.Clear();
            if (ReceiveQueue != null)
                ReceiveQueue.Clear();
        }
        public void Start()
        {
        }
        public void ShutDown()
        {
        }

        public void AddListener(eMsgHeadDefine emhd, MsgListener listener)
        {
            if (listener != null)
            {
                // Removing before adding means the same delegate is registered at most once per
                // type, so calling AddListener repeatedly has no cumulative effect.
                if (dicListeners.ContainsKey(emhd))
                {
                    dicListeners[emhd] -= listener;
                    dicListeners[emhd] += listener;
                }
                else
                    dicListeners.Add(emhd, listener);
            }
        }

        public void RemoveListener(eMsgHeadDefine emhd, MsgListener listener)
        {
            if (listener != null)
            {
                // When the last handler is removed, the entry remains with a null value, so
                // GetListener then returns null just as for an unknown type.
                if (dicListeners.ContainsKey(emhd))
                    dicListeners[emhd] -= listener;
            }
        }

        public MsgListener GetListener(eMsgHeadDefine emhd)
        {
            if (dicListeners.ContainsKey(emhd))
            {
                return dicListeners[emhd];
            }
            else
            {
                return null;
            }
        }

        private void AddReceivedMsg_lock(MsgData msgData)
        {
            lock (Lock_obj)
            {
                ReceiveQueue.Enqueue(msgData);
            }
        }

        private MsgData RemoveReceivedMsg_lock()
        {
            lock (Lock_obj)
            {
                return ReceiveQueue.Dequeue();
            }
        }

        public MsgData PopUpMsg()
        {
            // Returns null when the queue is empty. The message is removed, unlike ReadMsg, which
            // leaves it in place.
            if (ReceiveQueue.Count > 0)
            {
                return RemoveReceivedMsg_lock();
            }
            return null;
        }

        public MsgData ReadMsg()
        {
            lock (Lock_obj)
            {
                if (ReceiveQueue.Count > 0)
                {
                    return ReceiveQueue.Peek();
                }
            }
            return null;
        }

        public bool SendMessage(eMsgHeadDefine emhd, string strbody)
        {
            MsgData msgd = new MsgData();
            msgd.head.gameid = Gameid;
            // Lord id is 0 when no combat exists yet, while a fresh header defaults to -1.
            msgd.head.lordid = CombatManager.Instance.Cob == null ? 0 : CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
            msgd.head.msgtype = (int)emhd;
            msgd.body = strbody;

            Net_Client.NetManager.Instance.Send(msgd.ToJson());
            return true;
        }
        public bool SendMessage(MsgData data)
        {
            Net_Client.NetManager.Instance.Send(data.ToJson());
            return true;
        }

        public bool BroadcastMessage(eMsgHeadDefine emhd, string strbody)
        {
            MsgData msgd = new MsgData();
            msgd.head.gameid = Gameid;
            // Requires combat data to exist, since the lord id is read from Cob directly.
            msgd.head.lordid = CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
            msgd.head.msgtype = (int)emhd;
            msgd.head.broadcast = 1;
            msgd.body = strbody;

            Net_Client.NetManager.Instance.Send(msgd.ToJson());
            return true;
        }
        public void MsgIsComing(string str)
        {
            // Any exception while parsing or queuing is caught, and the message is dropped with no
            // log.
            try
            {
                MsgData data = new MsgData(str);
                if (data == null)
                {
                    return;
                }
                // With an empty Gameid every message is queued; once it is set, only messages
                // whose header gameid matches it are kept.
                if (string.IsNullOrEmpty(Gameid))
                {
                    AddReceivedMsg_lock(data);
                }
                else
                {
                    if (data.head.gameid == Gameid)
                    {
                        AddReceivedMsg_lock(data);
                    }
                }
            }
            catch
            {
            }
        }
    }

    public class UserInfo
    {
        public static string UserID = string.Empty;
        public static string UserName = string.Empty;
    }

    /// <summary>
    /// 消息头
    /// </summary>
    public class MsgHeader
    {
        public MsgHeader()
        {
            // A new header picks up the current static UserID as its token; -1 marks lord ids and
            // message type as unset.
            usertoken = UserInfo.UserID;
            gameid = string.Empty;
            lordid = -1;
            activelordid = -1;
            msgtype = -1;
            broadcast = 0;
        }
        public string usertoken { get; set; }       //玩家id
        public string gameid { get; set; }          //游戏唯一的id
        public int lordid { get; set; }          //玩家代表的君主
        public int activelordid { get; set; }          //玩家操作的君主
        public int msgtype { get; set; }          //消息类型
    
        public int broadcast { get; set; }          //是否广播（自己也回收，其他客户端也回收）
        /// <summary>
        /// 深度赋值
        /// </summary>
        /// <returns></returns>
        public MsgHeader Clone()
        {
            MsgHeader ret = new MsgHeader();
            ret.usertoken = this.usertoken;
            ret.gameid = this.gameid;
            ret.lordid = this.lordid;
            ret.activelordid = this.activelordid;
            ret.msgtype = this.msgtype;
            ret.broadcast = this.broadcast;
            
            return ret;
        }
    }

    public class MsgData
    {
        public MsgHeader head;
        public string body = string.Empty;
        public string originaljson = string.Empty;
        public MsgData()
        {
            head = new MsgHeader();
        }

        public MsgData(string json)
        {
            FromJson(json);
            if (head == null)
            {
                head = new MsgHeader();
            }
        }
        public string ToJson()
        {
            JObject objhead = JObject.FromObject(head);
            JObject jos = new JObject();
            jos["head"] = objhead;
            // A non-empty body must be the text of a JSON object, because JObject.Parse throws on
            // anything else, including a bare array; PackArray wraps arrays into an object for
            // this. An empty body is written as an empty string.
            if (body != string.Empty)
            {
                JObject jsbody = JObject.Parse(body);
                jos["body"] = jsbody;
            }
            else
            {
                jos["body"] = string.Empty;
            }
            return jos.ToString();
        }

        public bool FromJson(string json)
        {
            bool Code = false;
            // If parsing gives null, the old head and body stay and false is returned, yet
            // originaljson is still recorded; the string constructor then supplies a default
            // header. Missing "head" or "body" keys make ToString throw on null.
            JObject jo = Newton_JsonHelper.ParseJson(json);
            if (jo != null)
            {
                string strhead = jo["head"].ToString();
                head = JsonConvert.DeserializeObject<MsgHeader>(strhead);
                body = jo["body"].ToString();
                Code = true;
            }
            originaljson = json;
            return Code;
        }

        public string GetValueInBody(string key)
        {
            return Newton_JsonHelper.GetValueFromJsonStr(this.body, key);
        }

        public string PackArray(string str)
        {
            // Produces {"isarray":1,"array":[...]}, the shape BodyIsArray and FetchGameList_Return
            // expect.
            JObject jo = new JObject();
            JArray ja = JArray.Parse(str);
            jo["isarray"] = 1;
            jo["array"] = ja;
            return jo.ToString();
        }

        public bool BodyIsArray()
        {
            // Any non-empty value for "isarray" counts as an array body.
            string str = GetValueInBody("isarray");
            return str != string.Empty;
        }

        /// <summary>
        /// 深度赋值
        /// </summary>
        /// <returns></returns>
        public MsgData Clone()
        {
            MsgData ret = new MsgData();
            // The header is copied field by field. Body and originaljson are immutable strings, so
            // sharing them keeps the clone independent.
            ret.head = this.head.Clone();
            ret.body = this.body;
            ret.originaljson = this.originaljson;
            return ret;
        }
    }
}
