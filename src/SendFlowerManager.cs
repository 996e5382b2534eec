using System;

/// <summary>Flower gifts as SqliteManager keeps them in its flowerInfo table.</summary>
public class SendFlowerManager
{
    public class SendFlower
    {
        public int userIndex;
        public int itemCode;
        public int sendNumber;
        public DateTime sendTime;
        public bool isRead;
    }
}
