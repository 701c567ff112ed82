// The clan, clan war and chat windows' parts as the main scene holds them: the pooled list groups and their row cards,
// the search's join types, the leave dialog, the chat's tabs and the values the scene sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class ClanScene
    {
        const int GroupCount = 5, RowsPerGroup = 5;

        public static void Build(GameObject root)
        {
            Interface ui = root.GetComponentInChildren<Interface>();

            // The clan statistics list shows inside the clan window's holder; message 9 asks to leave the clan.
            ClanWindow clan = ui.ClanWindow.GetComponent<ClanWindow>();
            ui.ClanListWindow.transform.SetParent(clan.ClanListWindowHolder.transform, false);
            ui.ClanListWindow.SetActive(true);
            ui.GetMessageWindow(9).gameObject.AddComponent<ClanLeaveDialog>();

            // The search's join type list: one entry per type.
            ClanSearchWindow search = clan.ClanSearchHolder.GetComponent<ClanSearchWindow>();
            foreach (JoinType type in Enum.GetValues(typeof(JoinType)))
            {
                GameObject entry = new GameObject(type.ToString(), typeof(TypeCard));
                entry.transform.SetParent(search.TypesList.transform, false);
                entry.GetComponent<TypeCard>().Type = type;
                search.TypesList.Members.Add(entry.GetComponent<TypeCard>());
            }

            GameObject prefabs = SceneWiring.PrefabHolder(root);
            Groups(search.ContentGroups, search.scrollFitter, prefabs, typeof(ClanListElement));
            Groups(clan.clanListWindow.ContentGroups, clan.clanListWindow.scrollFitter, prefabs, typeof(ClanListElement));
            ClanWarList wars = ui.ClanWarList.GetComponent<ClanWarListWindow>().WarList;
            Groups(wars.ContentGroups, wars.scrollFitter, prefabs, typeof(ClanWarElement));
            ClanWarWindow war = ui.ClanWarMain.GetComponent<ClanWarWindow>();
            war.WarList.ID = 1;
            war.WarList2.ID = 2;
            Groups(war.WarList.ContentGroups, war.WarList.scrollFitter, prefabs, typeof(WarMemberElement));
            Groups(war.WarList2.ContentGroups, war.WarList2.scrollFitter, prefabs, typeof(WarMemberElement));

            // Each chat tab is its scroll area holding its messages; the clan tab also holds the requests and invites.
            ChatController chat = root.GetComponentInChildren<ChatController>();
            ChatWindow window = ui.ChatWindowPanel.GetComponent<ChatWindow>();
            for (int i = 0; i < chat.MessagesParent.Length; i++)
                chat.MessagesParent[i].SetParent(window.ChatScroll[i].transform, false);
            chat.RequestsParent.SetParent(window.ChatScroll[(int)ChatType.Clan - 1].transform, false);
            chat.CurrentChat = ChatType.General;
            chat.RefreshRate = 3f;
            chat.MessagesCountLimit = 50;
        }

        // The pooled groups of a list in its scrolled content: group i shows the rows from i * RowsPerGroup, each a copy
        // of its row card (a prefab).
        static void Groups<T>(List<T> groups, Component content, GameObject prefabs, Type card) where T : ElementUpdateGroup
        {
            for (int i = 0; i < GroupCount; i++)
            {
                T group = new GameObject("Group" + i, typeof(T)).GetComponent<T>();
                group.transform.SetParent(content.transform, false);
                group.InitIndex = i;
                group.AmountOfElements = RowsPerGroup;
                group.ElementPrefab.transform.SetParent(prefabs.transform, false);
                group.ElementPrefab.AddComponent(card);
                groups.Add(group);
            }
        }
    }
}
