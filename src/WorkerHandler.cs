/*
 * Keeps a singleton registry of workers and assigns them to huts and jobs. Init resets the
 * registry and subscribes to building and obstacle finish or cancel events, each of which sends
 * the worker tied to that object id home. Workers are reused when a suitable one exists and are
 * otherwise created from the prefab. Hut setup gives the hut and its worker the same sequential
 * ID.
 */
using System;
using System.Linq;
using UnityEngine;

public class WorkerHandler : SingletonMonoBehaviour<WorkerHandler> {

    public static Action OnNotEnoughWorkers;

    public void Init() {
         // Resets the list and restarts IDs at 1.
         _workers = new System.Collections.Generic.List<WorkerBase>();
        _workerID = 1;
        Building.finishCreatingBuildingEvent += EndWorkBuild;
        Building.cancleCreatingBuildingEvent += EndWorkBuild;
        Obstacle.finishCollectingObstacleEvent += EndWorkObstacle;
        Building.finishUpgradeBuildingEvent += EndWorkBuild;
        Building.cancleUpgradeBuildingEvent += EndWorkBuild;
    }

    void EndWorkObstacle(Obstacle obj) {
        EndWorkWithObject(obj.id);
    }

    void EndWorkBuild(Building obj) {
        EndWorkWithObject(obj.id);
    }


    private System.Collections.Generic.List<WorkerBase> _workers = new System.Collections.Generic.List<WorkerBase>();

    /// <summary>
    /// Finds the hut's worker through the shared WorkerID, then unregisters and destroys it.
    /// </summary>
    public void CancelBuildHut(Building building) {
        var hut =  building as BuildersHut;
        if (hut != null) {
           var worker =  _workers.FirstOrDefault(e => e.WorkerID == hut.WorkerID);
            if (worker != null) {
                _workers.Remove(worker);
                worker.DestoryWorker();
            }
        }
    }

    private int _workerID = 1;

    /// <summary>
    /// Matches on the BuildingServerID last set on a worker. If none matches, it only logs a
    /// warning.
    /// </summary>
    public void EndWorkWithObject(int id) {
        var worker = GetWorker(id);
        if (worker != null)
            worker.FinishWork();
        else
            Debug.LogWarning("LOGIC ERROR:: Object dosn't have worker");
    }

    public void StartWorkWithObject(Building obj) {
        var worker = GetFreeWorker();
        if (worker != null)
            worker.StartWork(obj);
        else
            Debug.LogError("Not enough workers!");
    }

    /// <summary>
    /// Post-increment: the first hut and its worker get ID 1 and the next get 2.
    /// </summary>
    public void SetWorkerHut(BuildersHut build) {
        build.WorkerID = _workerID;
        GetWorkerForHut().SetHomeHut(build, _workerID++);
    }

    public void AttachToBuilding(Building build) {
        GetWorkerForWork().SetBuilding(build);
    }

    private WorkerBase GetWorker(int id) {
            return _workers.FirstOrDefault(w => w.BuildingServerID == id);
    }

    /// <summary>
    /// The model's free count is checked first and triggers OnNotEnoughWorkers at zero. The search
    /// can still return null if every listed worker is busy.
    /// </summary>
    private WorkerBase GetFreeWorker() {
        if (WorkerModel.Instance.WorkersFree == 0) {
            if (OnNotEnoughWorkers != null)
                OnNotEnoughWorkers();
            return null;
        }

        return _workers.FirstOrDefault(w => !w.IsBusy);
    }

    /// <summary>
    /// Reuses a worker that has no home, otherwise creates one.
    /// </summary>
    private WorkerBase GetWorkerForHut() {
         var worker = _workers.FirstOrDefault(w => w.HomeBuilding == null);

        if (worker == null) 
           worker = InstanceWorker();

        return worker;

    }

    private WorkerBase GetWorkerForWork() {
        var worker = _workers.FirstOrDefault(w => w.AttachedBuilding == null);

        if (worker == null)
            worker = InstanceWorker();

        return worker;
      }

    /// <summary>
    /// A worker is registered only if its logic component is found. Otherwise the method returns
    /// null.
    /// </summary>
    private WorkerBase InstanceWorker() {
        var obj = Instantiate(BaseWindow.Instance.WorkerPrefab);
        obj.SetActive(true);
        
       var worker = obj.GetComponentInChildren<WorkerBase>();
        if (worker != null)
            _workers.Add(worker);
        else
            Debug.LogError("FATAL ERROR:: worker prefab dosn't contain logic script!");

        return worker;
    }

}
