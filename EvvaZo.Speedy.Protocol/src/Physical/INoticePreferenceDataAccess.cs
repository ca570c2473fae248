/*
 * Local storage contract for notice preferences: upsert many at once or just one, and read them
 * all back.
 */
using System.Collections.Generic;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Physical
{
    /// <summary>
    /// (本機資料存取) 推播偏好設定資料
    /// </summary>
    public interface INoticePreferenceDataAccess
    {
        void BatchUpsert(List<NoticePreference> preferences);

        List<NoticePreference> QueryAll();

        void Upsert(NoticePreference preference);
    }
}
