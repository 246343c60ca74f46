using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// The level's registries of actors and world objects, each a list of instances kept parallel
    /// to a list of their instance IDs, and the templates both are made from.
    /// </summary>
    public class InstanceManager : MonoBehaviour
    {
        public List<GameObject> ActorInstances = new List<GameObject>();
        public List<string> ActorInstanceIDs = new List<string>();
        public string CurrentPlayerActorInstanceID;
        public List<GameObject> WorldObjectInstances = new List<GameObject>();
        public List<string> WorldObjectInstanceIDs = new List<string>();

        // Children are species templates, named by species key
        public GameObject SpeciesDefinitionsContainer;
        // Name of the species template's child that is the player's rig
        public string PlayerAgentKey;
        public GameObject ActorInstanceContainer;
        // Children are world object templates, named by their droppable, station or architecture key
        public GameObject WorldObjectDefinitionsContainer;
        public GameObject WorldObjectInstanceContainer;

        // DB Values
        private string defaultActorSpeciesKey = "_Human";

        public string GenerateActorInstanceID()
        {
            return Guid.NewGuid().ToString();
        }

        public GameObject GetWorldObjectInstanceByID(string instanceID)
        {
            int index = WorldObjectInstanceIDs.IndexOf(instanceID);
            return index < 0 ? null : WorldObjectInstances[index];
        }

        /// <summary>
        /// A world object without an instance ID, such as a dropped item, gets a new one.
        /// </summary>
        public void InstantiateWorldObject(WorldObject worldObject)
        {
            string key = !string.IsNullOrEmpty(worldObject.DroppableKey) ? worldObject.DroppableKey : !string.IsNullOrEmpty(worldObject.StationKey) ? worldObject.StationKey : worldObject.ArchitectureKey;
            GameObject instance = Instantiate(FindChild(WorldObjectDefinitionsContainer, key));
            instance.transform.parent = WorldObjectInstanceContainer.transform;
            instance.transform.position = new Vector3(worldObject.PositionX, worldObject.PositionY, worldObject.PositionZ);
            instance.transform.eulerAngles = new Vector3(worldObject.RotationX, worldObject.RotationY, worldObject.RotationZ);

            Selectable selectable = instance.GetComponent<Selectable>();
            selectable.InstanceID = string.IsNullOrEmpty(worldObject.WorldObjectInstanceID) ? Guid.NewGuid().ToString() : worldObject.WorldObjectInstanceID;
            selectable.Name = worldObject.FriendlyName;
            instance.name = worldObject.FriendlyName;
            instance.SetActive(true);

            WorldObjectInstances.Add(instance);
            WorldObjectInstanceIDs.Add(selectable.InstanceID);
        }

        /// <summary>
        /// Makes the actor as a new game makes the player, from the species template with the
        /// given stats; only a player's rig is shown. The key is the actor's instance ID.
        /// </summary>
        public KeyValuePair<string, GameObject> InstantiateActor(Statistics stats)
        {
            GameObject actor = Instantiate(FindChild(SpeciesDefinitionsContainer, defaultActorSpeciesKey));
            actor.GetComponent<StatisticsManager>().Stats = stats;
            foreach (Transform geometryType in actor.transform)
            {
                if (geometryType.gameObject.name == PlayerAgentKey)
                    geometryType.gameObject.SetActive(stats.IsPlayer);
            }

            if (string.IsNullOrEmpty(stats.ActorInstanceID))
                stats.ActorInstanceID = GenerateActorInstanceID();
            actor.name = stats.FirstName + " " + stats.LastName;
            actor.transform.parent = ActorInstanceContainer.transform;
            actor.SetActive(true);

            ActorInstances.Add(actor);
            ActorInstanceIDs.Add(stats.ActorInstanceID);
            return new KeyValuePair<string, GameObject>(stats.ActorInstanceID, actor);
        }

        /// <summary>
        /// Destroys every actor and world object instance and empties the registries.
        /// </summary>
        public void ClearAndUnload()
        {
            foreach (GameObject instance in ActorInstances) { Destroy(instance); }
            foreach (GameObject instance in WorldObjectInstances) { Destroy(instance); }
            ActorInstances.Clear();
            ActorInstanceIDs.Clear();
            WorldObjectInstances.Clear();
            WorldObjectInstanceIDs.Clear();
        }

        // The last child with that name, as RunNewGameSetup picks its species
        GameObject FindChild(GameObject container, string name)
        {
            GameObject found = null;
            foreach (Transform child in container.transform)
            {
                if (child.gameObject.name == name) { found = child.gameObject; }
            }
            return found;
        }
    }
}
