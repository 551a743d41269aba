/*
 * Ranks three bidders on each of three power types and shows heraldry icons for the places that
 * are settled. GetPrice loads fixed prices and bidder ids for types 0, 1 and 2, and runs GetRank
 * once per type. GetRank sorts the prices in descending order and leaves tied places unranked.
 * RecordRank then stores each bidder's place in rankRecord, and ShowRank spawns the icons.
 * GetRank(h, type) and CompareRank read rankRecord, so they hold data only after Start has run.
 */
using UnityEngine;

public class PowerRankDlg : MonoBehaviour {

    int[] price;//分数
    int startPos;//相同分数起始点
    int length;//相同分数长度
    int type;//权势种类标签
    /// <summary>
    /// Bidder id at each sorted place; 0 marks a place that tied with a neighbour and is left
    /// unranked.
    /// </summary>
    int[] rank;//排名存储
    /// <summary>
    /// Bidder ids (1 to 3) that move with price through the sort; after GetRank, only the tied
    /// bidders keep their id here.
    /// </summary>
    int[] rankTemp;//排名暂存
    /// <summary>
    /// Three bidders by three types: entry (bidder - 1) * 3 + type holds that bidder's 0-based
    /// place on that type.
    /// </summary>
    int[] rankRecord;//排名记录

    GameObject[] icon;
    public GameObject [] heraldry = new GameObject[3];

    // Use this for initialization
    void Start() {
        price = new int[3];
        rank = new int[3];
        rankTemp = new int[3];
        rankRecord = new int[9];
        GetPrice();
    }

    // Update is called once per frame
    void Update() {

    }

    //权势种类hXX，排名类型type
    public int GetRank(int h,int type) {
        // h is the bidder id 1 to 3 and type is 0 to 2, so bidder 2 on type 0 reads entry 3.
        if (rankRecord[h * 3 - 3 + type] >= 0) {
            return rankRecord[h * 3 - 3 + type];
        }
        return -1;
    }

    //比较排名 权势等级 类型 （0 first，-1 second）
    public int CompareRank(int hA, int hB, int type) {
        // Returns 0 when bidder hA has the smaller place number on this type, that is, ranks
        // ahead; equal places give -1.
        if (rankRecord[hA * 3 - 3 + type] < rankRecord[hB * 3 - 3 + type]) {
            return 0;
        }
        return -1;
    }

    //记录排名
    void RecordRank(int type) {
        for (int i = 0; i < 3; i++) {
            if (rank[i] > 0) {
                // With rank [2,1,3] on type 0 this writes entry 3 = 0, entry 0 = 1 and entry 6 =
                // 2.
                rankRecord[type + rank[i] * 3 - 3] = i;
            }
        }
    }

    //显示排名
    void ShowRank() {
        icon = new GameObject[3];
        for(int i = 0; i < 3; i++) {
            if(rank[i] > 0) {
                icon[i] = Instantiate(heraldry[rank[i]-1], GameObject.Find(this.name + "/Icon").transform);
                // Adding an int to a string concatenates them, so type 2, place 2 becomes "22",
                // which must match a child under Pos.
                icon[i].name = type + i.ToString();
                icon[i].transform.position = GameObject.Find("Pos/" + icon[i].name).transform.position;
            }
        }
    }

    //排序生成排名
    void GetRank() {//降序排列
        for(int i = 2; i > 0; i--) {
            for(int j = 0; j < i; j++) {
                // Swapping rankTemp along with price keeps each id with its bid: prices 1,2,0 with
                // ids 1,2,3 end as 2,1,0 with ids 2,1,3.
                if(price[j] < price[j+1]) {
                    int _t = price[j];
                    price[j] = price[j + 1];
                    price[j + 1] = _t;
                    _t = rankTemp[j];
                    rankTemp[j] = rankTemp[j + 1];
                    rankTemp[j + 1] = _t;
                }
            }
        }//排序完毕

        rank[2] = rankTemp[2];
        for(int i = 1;i >= 0; i -- ) {//查找相同分数
            rank[i] = rankTemp[i];
            // Both sides of a tie are zeroed: prices 1,0,1 sort to 1,1,0 with ids 1,3,2, so places
            // 0 and 1 are cleared and only bidder 2 is ranked, third.
            if(price[i] == price[i + 1]) {//检测到相同分数
                startPos = i;
                length++;
                rank[i] = 0;
                rank[i + 1] = 0;
            }
        }

        for(int i = 0; i < 3; i++) {//将已存储的排名清除暂存值
            if(rank[i] > 0) {
                rankTemp[i] = 0;
            }
        }

        RecordRank(type);
        ShowRank();
    }

    //获得price数据
    public void GetPrice() {
        price[0] = 1;//xx竞拍价
        price[1] = 2;//xx竞拍价
        price[2] = 0;//xx竞拍价
        // type must be set before GetRank, because RecordRank and ShowRank read it; rankTemp is
        // refilled on each pass because the sort reorders it.
        type = 0;
        startPos = 0;
        length = 0;
        rankTemp[0] = 1;//xx竞拍位置
        rankTemp[1] = 2;//xx竞拍位置
        rankTemp[2] = 3;//xx竞拍位置
        GetRank();

        price[0] = 0;//xx竞拍价
        price[1] = 1;//xx竞拍价
        price[2] = 2;//xx竞拍价
        type = 1;
        rankTemp[0] = 1;//xx竞拍位置
        rankTemp[1] = 2;//xx竞拍位置
        rankTemp[2] = 3;//xx竞拍位置
        GetRank();

        price[0] = 1;//xx竞拍价
        price[1] = 0;//xx竞拍价
        price[2] = 1;//xx竞拍价
        type = 2;
        rankTemp[0] = 1;//xx竞拍位置
        rankTemp[1] = 2;//xx竞拍位置
        rankTemp[2] = 3;//xx竞拍位置
        GetRank();
    }

}
