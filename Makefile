# Builds CalveRix (net48, run under Mono) and the C stand-ins for the dongle DLLs.
#   make build   dotnet build of the solution, gcc of the stand-ins
#   make test    builds, serves the download stand-in and runs the tests under Xvfb
#   make run     builds, serves the download stand-in and starts the program (FILE=... opens a file)

PORT ?= 8765
ROOT := $(CURDIR)
OUT := $(ROOT)/CalveRix/bin/Debug/net48
NATIVE := $(ROOT)/build/native
WWW := $(ROOT)/build/www
export DONGLE_SIM_DIR ?= $(ROOT)/stubs/dongle/bus
export CALVERIX_DOWNLOAD_URL ?= http://127.0.0.1:$(PORT)/
export MONO_IOMAP := all
export LD_LIBRARY_PATH := $(NATIVE):$(LD_LIBRARY_PATH)
SERVE = python3 -m http.server --bind 127.0.0.1 $(PORT) --directory $(WWW) >/dev/null 2>&1 & echo $$! > $(ROOT)/build/server-$(PORT).pid; sleep 1
STOP = kill `cat $(ROOT)/build/server-$(PORT).pid` 2>/dev/null || true
XRUN = $(if $(DISPLAY),,xvfb-run -a)

.PHONY: build native www test run clean

build: native www
	dotnet build CalveRix.sln

native:
	mkdir -p $(NATIVE)
	gcc -shared -fPIC -O2 -o $(NATIVE)/libDongleProvider.so stubs/dongle/dongle.c -lpthread
	gcc -shared -fPIC -O2 -o $(NATIVE)/libBootLoaderDLL.so stubs/dongle/bootloader.c -lpthread

www:
	rm -rf $(WWW) && mkdir -p $(WWW)
	cp -r CalveRix/dictionaries/. stubs/download/. $(WWW)/

test: build
	$(SERVE); xvfb-run -a dotnet test tests/CalveRix.Tests --no-build; rc=$$?; $(STOP); exit $$rc

run: build
	$(SERVE); cd $(OUT) && $(XRUN) mono CalveRix.exe $(FILE); $(STOP)

clean:
	rm -rf build */bin */obj tests/*/bin tests/*/obj
