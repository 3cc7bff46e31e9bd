/*
 * Runs a networked cooking station. Items are gathered under oldParent, and results appear at
 * newParent. Parent reacts to a player placing an item and, for cook type '0', converts certain
 * bodies and wheat on the spot. Cook scans the first four recognised children, tallies ingredient
 * kinds and total value, and picks a dish by cookType. Every result goes through
 * SpawnItemServerRpc, which on the server spawns the dish, destroys the consumed ingredients by
 * name, and sends the same names to clients through DeleteItemClientRpc. A Gazpacho among the
 * children triggers BoomClientRpc, and each RPC is wired to a handler by the numeric ID registered
 * in InitializeRPCS_ItemManager.
 */
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using LethalLib.Modules;
using System.Collections;

namespace NorteNor
{
    public class ItemManager : NetworkBehaviour
    {
        /// <summary>
        /// oldParent holds the ingredients: Cook reads its children, and both delete loops search
        /// it by name.
        /// </summary>
        public Transform oldParent;
        /// <summary>
        /// newParent only supplies the position and rotation of each spawned dish, which is
        /// parented to the round's scrap container instead.
        /// </summary>
        public Transform newParent;
        /// <summary>
        /// Cook handles '0', '1' and '2', while Parent handles only '0'; any other value produces
        /// no dish.
        /// </summary>
        public char cookType;

        /// <summary>
        /// On a client the surface places the item first. On the server, PlaceObject runs only
        /// inside the matched branches, after the dish request has been made.
        /// </summary>
        public void Parent(PlayerControllerB playerWhoTriggered)
        {
            if (!IsServer) GetComponent<PlaceableObjectsSurface>().PlaceObject(playerWhoTriggered);
            GrabbableObject cookedObject = playerWhoTriggered.currentlyHeldObjectServer;
            switch (cookType)
            {
                case '0':
                    // StartsWith matches the prefab name as well as its "(Clone)" instances, and
                    // any of these bodies becomes item 0.
                    if (cookedObject.name.StartsWith("Ragdoll") || cookedObject.name.StartsWith("CaveDwellerEnemy") || cookedObject.name.StartsWith("ManticoilBody") || cookedObject.name.StartsWith("TulipSnakeBody") || cookedObject.name.StartsWith("CentipedeBody") || cookedObject.name.StartsWith("HoarderingBugBody") || cookedObject.name.StartsWith("CaveDwellerBody") || cookedObject.name.StartsWith("CrawlerBody") || cookedObject.name.StartsWith("BaboonHawkBody") || cookedObject.name.StartsWith("BunkerSpiderBody"))
                    {
                        // Moving the body under oldParent puts it where the delete loop in
                        // SpawnItemServerRpc searches for it by name.
                        cookedObject.transform.parent = oldParent;
                        // The dish value is the body's scrap value plus 0 to 29, so a 40-value
                        // body yields 40 to 69. Only the body's name is sent for deletion.
                        SpawnItemServerRpc(0, Random.Range(playerWhoTriggered.currentlyHeldObjectServer.GetComponent<GrabbableObject>().scrapValue, playerWhoTriggered.currentlyHeldObjectServer.GetComponent<GrabbableObject>().scrapValue + 30), cookedObject.name);
                        if (IsServer) GetComponent<PlaceableObjectsSurface>().PlaceObject(playerWhoTriggered);
                    }
                    else if (cookedObject.name.StartsWith("Wheat0"))
                    {
                        cookedObject.transform.parent = oldParent;
                        // Wheat0 instances become item 7, valued by the same rule as the bodies.
                        SpawnItemServerRpc(7, Random.Range(playerWhoTriggered.currentlyHeldObjectServer.GetComponent<GrabbableObject>().scrapValue, playerWhoTriggered.currentlyHeldObjectServer.GetComponent<GrabbableObject>().scrapValue + 30), cookedObject.name);
                        if (IsServer) GetComponent<PlaceableObjectsSurface>().PlaceObject(playerWhoTriggered);
                    }
                break;
            }
        }

        /// <summary>
        /// Tallies up to four ingredients into category counts and a summed value, then picks at
        /// most one recipe branch per cook type. Children that match no case take no slot, so they
        /// add no value and are never consumed.
        /// </summary>
        public void Cook()
        {
            // Names to consume, filled in slot order and passed to SpawnItemServerRpc as its four
            // delete arguments.
            string[] delete = { "", "", "", "" };
            int cookValue = 0;
            ushort meatCount = 0;
            ushort vegCount = 0;
            ushort doughCount = 0;
            ushort cheeseCount = 0;
            ushort carrotCount = 0;
            ushort potatoCount = 0;
            ushort tomatoCount = 0;
            ushort slotCount = 0;
            foreach (Transform child in oldParent)
            {
                // Once four ingredients are counted, later children are ignored, including samples
                // and Gazpacho.
                if (slotCount < 4)
                {
                    switch (child.name)
                    {
                        // Samples
                        case var _ when child.name.StartsWith("ModdedEnemy") || child.name.EndsWith("Sample(Clone)"):
                        case "SampleDriftWoodGiant(Clone)":
                            SpawnItemServerRpc(12, child.gameObject.GetComponent<GrabbableObject>().scrapValue + 5, child.name);
                        break;
                        // Both meat prefabs and the packaged meat meal count as one meat each.
                        case "Meat0(Clone)":
                        case "Meat1(Clone)":
                        case "PackagedMeatMealPrefab(Clone)":
                            delete[slotCount] = child.name;
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            meatCount++;
                            slotCount++;
                        break;
                        case "MeatCube(Clone)":
                            delete[slotCount] = child.name;
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            meatCount += 1;
                            slotCount++;
                            break;
                        //Vegetables
                        case "Carrot0(Clone)":
                            delete[slotCount] = "Carrot0(Clone)";
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            vegCount++;
                            carrotCount++;
                            slotCount++;
                        break;
                        case "Potato0(Clone)":
                            delete[slotCount] = "Potato0(Clone)";
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            vegCount++;
                            potatoCount++;
                            slotCount++;
                        break;
                        case "Tomato(Clone)":
                            delete[slotCount] = "Tomato(Clone)";
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            vegCount++;
                            tomatoCount++;
                            slotCount++;
                        break;
                        case "PickleJar(Clone)":
                        case "Corn(Clone)":
                        case "PackagedVeganMealPrefab(Clone)":
                            delete[slotCount] = child.name;
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            vegCount++;
                            slotCount++;
                        break;
                        case "Golden Tomato(Clone)":
                            delete[slotCount] = child.name;
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            vegCount += 1;
                            tomatoCount += 1;
                            slotCount++;
                            break;
                        // One survival meal counts as both meat and vegetable while using a single
                        // slot, so it can satisfy both sides of a combination.
                        case "PackagedSurvivalMealPrefab(Clone)":
                            delete[slotCount] = "PackagedSurvivalMealPrefab(Clone)";
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            meatCount++;
                            vegCount++;
                            slotCount++;
                        break;
                        // Flour and bread both count as dough.
                        case "Flour0(Clone)":
                        case "LoafBread0(Clone)":
                            delete[slotCount] = child.name;
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            doughCount++;
                            slotCount++;
                        break;
                        // Every listed cheese item counts once toward cheeseCount.
                        case "BlueCheesePrefab(Clone)":
                        case "CheeseHammerPrefab(Clone)":
                        case "CheesePuffPrefab(Clone)":
                        case "CheeseWedgePrefab(Clone)":
                        case "CheeseWheelPrefab(Clone)":
                        case "DoaWKPrefab(Clone)":
                        case "MrTwistyPrefab(Clone)":
                        case "StinkyCheeseManPrefab(Clone)":
                            delete[slotCount] = child.name;
                            cookValue += child.gameObject.GetComponent<GrabbableObject>().scrapValue;
                            cheeseCount++;
                            slotCount++;
                        break;
                        // gazpacho
                        case "Gazpacho(Clone)":
                            // Gazpacho is not consumed and takes no slot. Each one found starts an
                            // explosion at its position on every client.
                            BoomClientRpc(child.position.x, child.position.y, child.position.z);
                        break;
                    }
                }
            }
            switch (cookType)
            {
                // Crocky
                case '0':
                    // Two or more meats with all four slots filled give item 3. Failing that,
                    // three or more vegetables give item 2. Example: ingredients worth 20, 20, 15
                    // and 15 sum to 70, and 70 / 4 = 17, so the dish is worth 70 plus 10 to 16.
                    if (meatCount > 1 && slotCount == 4)
                    {
                        SpawnItemServerRpc(3, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                    }
                    else if (vegCount > 2)
                    {
                        SpawnItemServerRpc(2, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                    }
                    break;
                // Ovnie
                case '1':
                    // Branch order matters. An exact meat + vegetable + dough set gives item 9 and
                    // never reaches the broader meat rule. After it come three meats or a meat
                    // with two vegetables (item 4), then three dough (item 8).
                    if (meatCount == 1 && vegCount == 1 && doughCount == 1)
                    {
                        SpawnItemServerRpc(9, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                    }
                    else if (meatCount > 2 || meatCount > 0 && vegCount > 1)
                    {
                        SpawnItemServerRpc(4, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                    }
                    else if (doughCount > 2)
                    {
                        SpawnItemServerRpc(8, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                    }
                    break;
                // Grill
                case '2':
                    // A meat, a vegetable and a dough in three slots make two item-10 dishes, each
                    // worth half its own roll. Only the first call passes names to consume; the
                    // second relies on the empty defaults. With four slots filled, the result is
                    // one item 11.
                    if (meatCount > 0 && vegCount > 0 && doughCount > 0)
                    {
                        if (slotCount == 3)
                        {
                            SpawnItemServerRpc(10, (cookValue + Random.Range(10, cookValue / 4)) / 2, delete[0], delete[1], delete[2], delete[3]);
                            SpawnItemServerRpc(10, (cookValue + Random.Range(10, cookValue / 4)) / 2);
                        }
                        else if (slotCount == 4)
                        {
                            SpawnItemServerRpc(11, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                        }
                    }
                    // This branch requires every counted slot to be dough or cheese, so meatCount
                    // is zero and it cannot overlap the combination above.
                    if (doughCount > 0 && cheeseCount > 0 && slotCount == doughCount + cheeseCount)
                    {
                        SpawnItemServerRpc(13, cookValue + Random.Range(10, cookValue / 4), delete[0], delete[1], delete[2], delete[3]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits two seconds after the sound starts in BoomClientRpc before the explosion.
        /// </summary>
        private IEnumerator Boom(Vector3 position)
        {
            yield return new WaitForSeconds(2f);
            Landmine.SpawnExplosion(position, true, 1f, 5f);
        }

        /// <summary>
        /// One method both sends and runs. Called on the server, it writes x, y and z and sends
        /// them to the clients. When the handler re-enters it with the stage set to Client, it
        /// plays the effect locally. Called on a client that is not the host, it does nothing.
        /// </summary>
        [ClientRpc]
        public void BoomClientRpc(float x, float y, float z)
        {
            if (NetworkManager == null || !NetworkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Client && (NetworkManager.IsServer || NetworkManager.IsHost))
            {
                ClientRpcParams rpcParams = new ClientRpcParams();
                // This ID must equal the key registered for __rpc_handler_1220024282 in
                // InitializeRPCS_ItemManager.
                FastBufferWriter bufferWriter = __beginSendClientRpc(1220024282, rpcParams, RpcDelivery.Reliable);
                bufferWriter.WriteValueSafe(in x);
                bufferWriter.WriteValueSafe(in y);
                bufferWriter.WriteValueSafe(in z);
                __endSendClientRpc(ref bufferWriter, 1220024282, rpcParams, RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage != __RpcExecStage.Client || !NetworkManager.IsClient && !NetworkManager.IsHost)
                return;
            // The clip is loaded from Plugin.bundle on each call, so this asset path must exist in
            // the bundle.
            AudioSource.PlayClipAtPoint(Plugin.bundle.LoadAsset<AudioClip>("Assets/LorrolorCooked/Audio/spanishsound.ogg"), new Vector3(x, y, z));
            StartCoroutine(Boom(new Vector3(x, y, z)));
        }

        /// <summary>
        /// RequireOwnership = false lets any client ask for a dish. On a client or host the call
        /// only serialises its arguments and sends them. The spawning runs when
        /// __rpc_handler_828491791 re-enters with the stage set to Server, and on a host the
        /// request also travels through that handler.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void SpawnItemServerRpc(int itemIndex, int dishValue, string delete0 = "", string delete1 = "", string delete2 = "", string delete3 = "")
        {
            if (NetworkManager == null || !NetworkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Server && (NetworkManager.IsClient || NetworkManager.IsHost))
            {
                ServerRpcParams rpcParams = default(ServerRpcParams);
                FastBufferWriter bufferWriter = __beginSendServerRpc(828491791u, rpcParams, RpcDelivery.Reliable);
                // The write order is a contract with __rpc_handler_828491791: two bit-packed ints,
                // then a presence flag and optional string for each of the four names.
                BytePacker.WriteValueBitPacked(bufferWriter, itemIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, dishValue);
                bool value = delete0 != null;
                bufferWriter.WriteValueSafe(in value);
                if (value)
                {
                    bufferWriter.WriteValueSafe(delete0, oneByteChars: false);
                }
                bool value2 = delete1 != null;
                bufferWriter.WriteValueSafe(in value2);
                if (value2)
                {
                    bufferWriter.WriteValueSafe(delete1, oneByteChars: false);
                }
                bool value3 = delete2 != null;
                bufferWriter.WriteValueSafe(in value3);
                if (value3)
                {
                    bufferWriter.WriteValueSafe(delete2, oneByteChars: false);
                }
                bool value4 = delete3 != null;
                bufferWriter.WriteValueSafe(in value4);
                if (value4)
                {
                    bufferWriter.WriteValueSafe(delete3, oneByteChars: false);
                }
                __endSendServerRpc(ref bufferWriter, 828491791u, rpcParams, RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (NetworkManager.IsServer || NetworkManager.IsHost))
            {
                // An out-of-range index, or an entry without a prefab, drops the request without
                // spawning or deleting anything.
                if (itemIndex < 0 || itemIndex >= Plugin.itemList.itemsList.Count || Plugin.itemList.itemsList[itemIndex] == null || Plugin.itemList.itemsList[itemIndex].spawnPrefab == null)
                {
                    return;
                }
                string[] delete = { delete0, delete1, delete2, delete3 };
                // The dish takes newParent's position and rotation but is parented to
                // RoundManager's spawnedScrapContainer.
                GameObject item = UnityEngine.Object.Instantiate(Plugin.itemList.itemsList[itemIndex].spawnPrefab, newParent.position, newParent.rotation, RoundManager.Instance.spawnedScrapContainer);
                item.GetComponent<NetworkObject>().Spawn();
                item.GetComponent<GrabbableObject>().SetScrapValue(dishValue);
                try
                {
                    // For each name, only the first matching child is destroyed, so a name listed
                    // twice removes two separate items. Destroy takes effect at the end of the
                    // frame, so the rename to "delete" stops a later name from matching the same
                    // child again.
                    foreach (string deleteName in delete)
                    {
                        bool deleted = false;
                        foreach (Transform child in oldParent)
                        {
                            if (!deleted && child.name == deleteName)
                            {
                                child.name = "delete";
                                Destroy(child.gameObject);
                                deleted = true;
                            }
                        }
                    }
                }
                catch
                { }
                // Clients receive the same four names so they can remove their local copies of the
                // consumed ingredients.
                DeleteItemClientRpc(item.GetComponent<NetworkObject>(), dishValue, delete0, delete1, delete2, delete3);
            }
        }

        /// <summary>
        /// Runs the same first-match-by-name deletion on each client, sending from the server and
        /// executing through __rpc_handler_2178165484.
        /// </summary>
        [ClientRpc]
        public void DeleteItemClientRpc(NetworkObjectReference netObjectRef, int dishValue, string delete0 = "", string delete1 = "", string delete2 = "", string delete3 = "")
        {
            if (NetworkManager == null || !NetworkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Client && (NetworkManager.IsServer || NetworkManager.IsHost))
            {
                ClientRpcParams rpcParams = default(ClientRpcParams);
                FastBufferWriter bufferWriter = __beginSendClientRpc(2178165484u, rpcParams, RpcDelivery.Reliable);
                bufferWriter.WriteValueSafe(in netObjectRef);
                BytePacker.WriteValueBitPacked(bufferWriter, dishValue);
                bool value = delete0 != null;
                bufferWriter.WriteValueSafe(in value);
                if (value)
                {
                    bufferWriter.WriteValueSafe(delete0, oneByteChars: false);
                }
                bool value2 = delete1 != null;
                bufferWriter.WriteValueSafe(in value2);
                if (value2)
                {
                    bufferWriter.WriteValueSafe(delete1, oneByteChars: false);
                }
                bool value3 = delete2 != null;
                bufferWriter.WriteValueSafe(in value3);
                if (value3)
                {
                    bufferWriter.WriteValueSafe(delete2, oneByteChars: false);
                }
                bool value4 = delete3 != null;
                bufferWriter.WriteValueSafe(in value4);
                if (value4)
                {
                    bufferWriter.WriteValueSafe(delete3, oneByteChars: false);
                }
                __endSendClientRpc(ref bufferWriter, 2178165484u, rpcParams, RpcDelivery.Reliable);
            }
            // !IsServer keeps the host from running the delete loop a second time, after the
            // server pass has already destroyed the first matches.
            if (__rpc_exec_stage == __RpcExecStage.Client && (NetworkManager.IsClient || NetworkManager.IsHost) && !IsServer)
            {
                try
                {
                    string[] delete = { delete0, delete1, delete2, delete3 };
                    foreach (string deleteName in delete)
                    {
                        bool deleted = false;
                        foreach (Transform child in oldParent)
                        {
                            if (!deleted && child.name == deleteName)
                            {
                                child.name = "delete";
                                Destroy(child.gameObject);
                                deleted = true;
                            }
                        }
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Runs on load so all three handler IDs are in Netcode's table before any message arrives.
        /// Each ID must match the one written by its sending method.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeRPCS_ItemManager()
        {
            NetworkManager.__rpc_func_table.Add(1220024282u, __rpc_handler_1220024282);
            NetworkManager.__rpc_func_table.Add(828491791u, __rpc_handler_828491791);
            NetworkManager.__rpc_func_table.Add(2178165484u, __rpc_handler_2178165484);
        }

        /// <summary>
        /// Reads x, y and z in the order BoomClientRpc writes them. It sets the stage to Client so
        /// the re-entered call takes the execute branch, then resets it to None so later ordinary
        /// calls send again.
        /// </summary>
        private static void __rpc_handler_1220024282(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            NetworkManager networkManager = target.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            reader.ReadValueSafe(out float x);
            reader.ReadValueSafe(out float y);
            reader.ReadValueSafe(out float z);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((ItemManager)target).BoomClientRpc(x, y, z);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }


        /// <summary>
        /// Mirrors the write order of SpawnItemServerRpc. A false flag leaves that name null, which
        /// equals no child name and so deletes nothing.
        /// </summary>
        private static void __rpc_handler_828491791(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            NetworkManager networkManager = target.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            ByteUnpacker.ReadValueBitPacked(reader, out int itemIndex);
            ByteUnpacker.ReadValueBitPacked(reader, out int dishValue);
            reader.ReadValueSafe(out bool value);
            string delete0 = null;
            if (value)
            {
                reader.ReadValueSafe(out delete0, oneByteChars: false);
            }
            reader.ReadValueSafe(out bool value2);
            string delete1 = null;
            if (value2)
            {
                reader.ReadValueSafe(out delete1, oneByteChars: false);
            }
            reader.ReadValueSafe(out bool value3);
            string delete2 = null;
            if (value3)
            {
                reader.ReadValueSafe(out delete2, oneByteChars: false);
            }
            reader.ReadValueSafe(out bool value4);
            string delete3 = null;
            if (value4)
            {
                reader.ReadValueSafe(out delete3, oneByteChars: false);
            }
            // The Server stage makes the re-entered SpawnItemServerRpc skip sending and run the
            // spawn branch.
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((ItemManager)target).SpawnItemServerRpc(itemIndex, dishValue, delete0, delete1, delete2, delete3);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }

        /// <summary>
        /// Reads the object reference, the value and the four flagged names in the order
        /// DeleteItemClientRpc writes them.
        /// </summary>
        private static void __rpc_handler_2178165484(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            NetworkManager networkManager = target.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            reader.ReadValueSafe(out NetworkObjectReference netObjectRef);
            ByteUnpacker.ReadValueBitPacked(reader, out int dishValue);
            reader.ReadValueSafe(out bool value);
            string delete0 = null;
            if (value)
            {
                reader.ReadValueSafe(out delete0, oneByteChars: false);
            }
            reader.ReadValueSafe(out bool value2);
            string delete1 = null;
            if (value2)
            {
                reader.ReadValueSafe(out delete1, oneByteChars: false);
            }
            reader.ReadValueSafe(out bool value3);
            string delete2 = null;
            if (value3)
            {
                reader.ReadValueSafe(out delete2, oneByteChars: false);
            }
            reader.ReadValueSafe(out bool value4);
            string delete3 = null;
            if (value4)
            {
                reader.ReadValueSafe(out delete3, oneByteChars: false);
            }
            // The Client stage makes DeleteItemClientRpc skip re-sending and run its local delete
            // loop.
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((ItemManager)target).DeleteItemClientRpc(netObjectRef, dishValue, delete0, delete1, delete2, delete3);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }

        protected override string __getTypeName()
        {
            return "ItemManager";
        }
    }
}
